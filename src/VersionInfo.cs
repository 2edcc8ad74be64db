using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// アセンブリに関する情報で次の属性セットは、アセンブリに関連付けられている
// 値を制御します。アセンブリに関連付けられている情報を
// 変更するには、それらの属性値を変更してください。
[assembly: AssemblyDescription("lyrics sync tool for iTunes and iPod")]
[assembly: AssemblyProduct("LyricSync")]
// このアセンブリが COM に公開されている場合、
// 次の GUID は、この型ライブラリの ID です。
[assembly: Guid("919c7529-6bce-43a1-b7fb-f8325bb4fd5e")]
// バージョン情報は次の 4 つの値で構成されます:
//
//      メジャー バージョン
//      マイナー バージョン 
//      ビルド番号
//      リビジョン
//
[assembly: AssemblyVersion("2.2.0.0")]
[assembly: AssemblyFileVersion("2.2.0.0")]

[assembly: AssemblyTitle("LyricSync")]

// COM から表示するには型が Friend は設定しないでください。但し、
// このアプリケーションの型ライブラリ内の各クラスまたは
// メンバーについて ComVisible 属性を TRUE に設定してください。
[assembly: ComVisible(false)]

[assembly: NeutralResourcesLanguage("ja-JP")]

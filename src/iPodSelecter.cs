/*
 * Lists the iPod sources that iTunes reports and lets the user pick one. SelectedIPodSource and
 * Cancelled are read after the form closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using iTunesLib;
using iTunesUtils;

namespace LyricSync
{
	public partial class iPodSelecter : Form
	{
		public bool Cancelled = true;
		public IITSource SelectedIPodSource = null;

		public iPodSelecter()
		{
			InitializeComponent();
			Icon = LyricSync.GetApplicationIcon();
			IITSource[] ipods = null;
			LyricSync.Invoke(() => ipods = LyricSync.GetITunes().GetIPods().ToArray());
			listBox1.DisplayMember = "Name";
			listBox1.Items.AddRange(ipods);
			if (ipods.Length > 0) listBox1.SelectedIndex = 0;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			SelectedIPodSource = (IITSource)listBox1.SelectedItem;
			// Pressing OK with nothing selected, as on an empty list, still counts as a cancel.
			Cancelled = SelectedIPodSource == null;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}

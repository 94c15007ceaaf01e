/*
 * Shows, in one flat list, the .lcl files found anywhere under FormCalc.GetPath, each named
 * without its extension, and reports the choice through fileName. Ok stores the focused row's full
 * path, or null when no row has focus, and Cancel stores null.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace SmartSciCalc
{
	/// <summary>
	/// Summary description for FileDlg.
	/// </summary>
	public class FileDlg : Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemOk;
		private System.Windows.Forms.ListView listViewFiles;
		private System.Windows.Forms.MenuItem menuItemCancel;

		public string fileName;
		/// <summary>
		/// Returns the root directory first, then each top-level folder whose attributes include
		/// both Directory and Temporary.
		/// </summary>
		public ArrayList GetStorageCards()
		{
			ArrayList a = new ArrayList();
			DirectoryInfo root = new DirectoryInfo(@"\");
			// search subdirectories
			a.Add(root);
			foreach(DirectoryInfo di in root.GetDirectories())
			{
				FileAttributes fa = FileAttributes.Directory | FileAttributes.Temporary;
				if((di.Attributes & fa) == fa)
					a.Add(di);
			}			
			return a;
		}
		public void FillDirectory(DirectoryInfo di)
		{
			FileInfo[] p = di.GetFiles("*.lcl");
			foreach(FileInfo f in p)
			{
				// Cuts at the last dot, so "a.b.lcl" is shown as "a.b" while the FileItem keeps
				// the full path.
				string s = f.Name.Substring(0,f.Name.LastIndexOf("."));
				listViewFiles.Items.Add(new FileItem(s,f.FullName));
			}
			DirectoryInfo[] dirs = di.GetDirectories();
			foreach(DirectoryInfo ddi in dirs)
			{
				// Depth-first recursion appends the files of each subfolder after those of its
				// parent.
				FillDirectory(ddi);
			}
		}
		public FileDlg()
		{
			InitializeComponent();
			listViewFiles.Font = new Font("Nina",8,FontStyle.Regular);
			// The phone's storage root; under Mono, the program's folder.
			DirectoryInfo root = new DirectoryInfo(FormCalc.GetPath());
			FillDirectory(root);
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemOk = new System.Windows.Forms.MenuItem();
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.listViewFiles = new System.Windows.Forms.ListView();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemOk);
			this.mainMenu1.MenuItems.Add(this.menuItemCancel);
			// 
			// menuItemOk
			// 
			this.menuItemOk.Text = "Ok";
			this.menuItemOk.Click += new System.EventHandler(this.menuItemOk_Click);
			// 
			// menuItemCancel
			// 
			this.menuItemCancel.Text = "Cancel";
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
			// 
			// listViewFiles
			// 
			this.listViewFiles.Size = new System.Drawing.Size(176, 184);
			this.listViewFiles.View = System.Windows.Forms.View.List;
			// 
			// FileDlg
			// 
			this.Controls.Add(this.listViewFiles);
			this.Menu = this.mainMenu1;
			this.Text = "FileDlg";

		}
		private void menuItemOk_Click(object sender, System.EventArgs e)
		{
			if(listViewFiles.FocusedItem != null)
			{
				fileName = ((FileItem)listViewFiles.FocusedItem).fullPath;
			}
			else
				fileName = null;
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}
		private void menuItemCancel_Click(object sender, System.EventArgs e)
		{
			fileName = null;
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
	}
	/// <summary>
	/// A list row carrying the file's full path, which menuItemOk_Click reads back by casting the
	/// focused item.
	/// </summary>
	public class FileItem : ListViewItem
	{
		public string fullPath;
		public FileItem(string name,string full) : base(name)
		{
			fullPath = full;
		}
	}
}

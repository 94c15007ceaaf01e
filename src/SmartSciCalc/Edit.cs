/*
 * Shows an expression in a multiline text box, read-only unless the caller passes editable; Done
 * copies the box's text into texto and closes with OK, after which GetText returns it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc
{
	/// <summary>
	/// Summary description for Edit.
	/// </summary>
	public class Edit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.TextBox textBoxEdit;
		public string texto;
		public Edit(string expresion,bool editable)
		{
			InitializeComponent();
			textBoxEdit.Text = expresion;
			textBoxEdit.ReadOnly = !editable;
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		public string GetText() { return texto; }
		private void InitializeComponent()
		{
			this.textBoxEdit = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			// 
			// textBoxEdit
			// 
			this.textBoxEdit.AcceptsReturn = true;
			this.textBoxEdit.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.textBoxEdit.Multiline = true;
			this.textBoxEdit.Size = new System.Drawing.Size(184, 184);
			this.textBoxEdit.Text = "";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Done";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "";
			// 
			// Edit
			// 
			this.Controls.Add(this.textBoxEdit);
			this.Menu = this.mainMenu1;
			this.Text = "Edit expression";

		}
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			texto = textBoxEdit.Text;
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}
		
		/// <summary>
		/// Returns a space when a character exists at index n and is not a space; Separador2
		/// applies the same test one index later, at n+1.
		/// </summary>
		private string Separador1(string s,int n)
		{
			if(s.Length > n && s[n] != ' ')
				return " ";
			return "";
		}


		
		private string Separador2(string s,int n)
		{
			if(s.Length > n+1 && s[n+1] != ' ')
				return " ";
			return "";
		}
		/// <summary>
		/// Rebuilds the text with the clicked menu item's text inserted at the caret, with
		/// Separador1 deciding the space before it and Separador2 the space after it.
		/// </summary>
		private void appendText_Click(object sender, System.EventArgs e)
		{
			MenuItem m = (MenuItem)sender;
			String s1 = textBoxEdit.Text;
			int pos = textBoxEdit.SelectionStart;
			textBoxEdit.Text = s1.Substring(0,pos) + 
				Separador1(s1,pos)+ 
				m.Text+
				Separador2(s1,pos)+
				s1.Substring(pos);
		}
	}
}

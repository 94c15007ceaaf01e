/*
 * Shows the calculator's log in a single-column list, newest entry first, and lets the user pick
 * one: Done stores the focused row in selectedItem and closes with OK, Cancel closes with Cancel.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Parser;

namespace SmartSciCalc
{
	public class BrowseLog : System.Windows.Forms.Form
	{
    public ListViewItem selectedItem = null;
    public BrowseLog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    private MainMenu mainMenu1;
    private ListView listViewLog;
    private ColumnHeader columnHeader1;
    private MenuItem menuItem2;
    private MenuItem menuItem1;
    
    private void InitializeComponent()
    {
      this.listViewLog = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      // 
      // listViewLog
      // 
      this.listViewLog.Columns.Add(this.columnHeader1);
      this.listViewLog.FullRowSelect = true;
      this.listViewLog.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.listViewLog.Size = new System.Drawing.Size(176, 176);
      this.listViewLog.View = System.Windows.Forms.View.Details;
      this.listViewLog.Font = new System.Drawing.Font("Nina", 7F, System.Drawing.FontStyle.Regular);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "ColumnHeader";
      this.columnHeader1.Width = 60;
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.Add(this.menuItem1);
      this.mainMenu1.MenuItems.Add(this.menuItem2);
      // 
      // menuItem1
      // 
      this.menuItem1.Text = "Done";
      this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.Text = "Cancel";
      this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
      // 
      // BrowseLog
      // 
      this.Controls.Add(this.listViewLog);
      this.Font = new System.Drawing.Font("Nina", 10.25F, System.Drawing.FontStyle.Regular);
      this.Menu = this.mainMenu1;
      this.Text = "BrowseLog";
      this.Load += new System.EventHandler(this.BrowseLog_Load);

    }
    private void BrowseLog_Load(object sender, System.EventArgs e)
    {
      // ListView.Clear drops columns as well as items, so the Operation column has to be added
      // again here.
      listViewLog.Clear();
      listViewLog.BeginUpdate();
        listViewLog.Columns.Add("Operation",160,HorizontalAlignment.Left);   //Columns

      // Walks the log from its last index down to 0, so the newest entry ends up at the top.
      for(int k = FormCalc.theFormCalc.log.Count-1; k >= 0 ; k--)
      {
        ListViewItem lvi  = (ListViewItem)FormCalc.theFormCalc.log[k];
        lvi.Text = lvi.ToString();
        listViewLog.Items.Add(lvi);
      }
      listViewLog.EndUpdate();
    }
    private void menuItem1_Click(object sender, System.EventArgs e)
    {
      // FocusedItem is null when no row has focus, so selectedItem can be null even with an OK
      // result.
      selectedItem = listViewLog.FocusedItem;
      DialogResult = DialogResult.OK;
    }

    private void menuItem2_Click(object sender, System.EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }
  }
}

/*
 * Builds a two-column list of function names and descriptions from FuncionCalculadora.funciones
 * when the form is constructed. On Done it records the focused row's name in
 * nombreFuncionSeleccionada and closes with OK.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace SmartSciCalc
{
	public class CatalogoFunciones : System.Windows.Forms.Form
  {
    /// <summary>
    /// Stays null if Done is pressed with no focused row, yet the dialog still returns OK.
    /// </summary>
    public string nombreFuncionSeleccionada;
		public CatalogoFunciones()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//Carga la lista de funciones desde el catálogo de funciones
      listViewCatalogo.BeginUpdate();
      // Rows appear in the order the collection enumerates its entries; values that are not
      // FuncionCalculadora, or have a null description, are skipped and never listed.
      foreach(System.Collections.DictionaryEntry de in FuncionCalculadora.funciones)
      {
        if(de.Value is FuncionCalculadora)
        {
          FuncionCalculadora fc = (FuncionCalculadora)de.Value;
          if(fc.descripcion != null)
          {
            string []itemstr = new string[2];
            itemstr[0] = fc.nombre;
            itemstr[1] = fc.descripcion;
            listViewCatalogo.Items.Add(new ListViewItem(itemstr));
          }
        }
      }
      listViewCatalogo.EndUpdate();
		}
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    private System.Windows.Forms.ListView listViewCatalogo;
    private MainMenu mainMenu1;
    private MenuItem menuItem1;
    private ColumnHeader ColumnFunction;
    private ColumnHeader ColumnDescription;

    private void InitializeComponent()
    {
      this.listViewCatalogo = new System.Windows.Forms.ListView();
      this.ColumnFunction = new System.Windows.Forms.ColumnHeader();
      this.ColumnDescription = new System.Windows.Forms.ColumnHeader();
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      // 
      // listViewCatalogo
      // 
      this.listViewCatalogo.Columns.Add(this.ColumnFunction);
      this.listViewCatalogo.Columns.Add(this.ColumnDescription);
      this.listViewCatalogo.Size = new System.Drawing.Size(176, 176);
      this.listViewCatalogo.View = System.Windows.Forms.View.Details;
      this.listViewCatalogo.Font = new System.Drawing.Font("Nina", 7.5F, System.Drawing.FontStyle.Regular);
      // 
      // ColumnFunction
      // 
      this.ColumnFunction.Text = "Function";
      this.ColumnFunction.Width = 40;
      // 
      // ColumnDescription
      // 
      this.ColumnDescription.Text = "Description";
      this.ColumnDescription.Width = 600;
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
      // CatalogoFunciones
      // 
      this.Controls.Add(this.listViewCatalogo);
      this.Menu = this.mainMenu1;
      this.Text = "Function catalog";
      this.Load += new System.EventHandler(this.CatalogoFunciones_Load);

    }
    private void CatalogoFunciones_Load(object sender, System.EventArgs e)
    {
    }

    private void menuItem1_Click(object sender, System.EventArgs e)
    {
      if(listViewCatalogo.FocusedItem != null)
      {
        // An item's Text is its first subitem, which holds the function name.
        nombreFuncionSeleccionada = listViewCatalogo.FocusedItem.Text;
      }
      DialogResult = DialogResult.OK;
    }
  }
}

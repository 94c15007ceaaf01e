/*
 * Shows a Picture in a fixed 176x160 picture box with a crosshair cursor, and a label underneath
 * with the cursor's world coordinates or a prompt. Points picked here go onto the FormCalc stack
 * through pushStack. workingMode holds a small state machine: a Draw or Zoom menu item pushes the
 * first point and changes mode, then Enter in DoEnter pushes the second point and builds the shape
 * or runs ZoomBox. When lockFunction is set, the cursor's y is pinned to that function's curve.
 * SetPicture has to run before any menu or key handler, because they all dereference picture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc
{
	/// <summary>
	/// Summary description for Graph.
	/// </summary>
	public class Graph: Form
	{
		/// <summary>
		/// Holds the cursor in pixels; the world point is always derived from it through
		/// picture.ViewToWorld.
		/// </summary>
		public CursorPictureBox pictureBoxGraph;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		public System.Windows.Forms.Label info;
		public FormCalc form;
		/// <summary>
		/// Set by the Line, Circle and Box menu items; DoEnter calls it with both points on the
		/// stack and pops its result as a Renderizable.
		/// </summary>
		public EvalDelegate itemconstructor=null;
		private System.Windows.Forms.MenuItem menuItemFix;
		private System.Windows.Forms.MenuItem menuItemRoot;
		private System.Windows.Forms.MainMenu menuGraph;
		public Picture picture;
		/// <summary>
		/// World point last computed by RefreshCursor; root finding starts its search from its x.
		/// </summary>
		public Complex puntoWorldCursor;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItemLine;
		private System.Windows.Forms.MenuItem menuItemBox;
		/// <summary>
		/// In PushPoint, Enter only pushes the cursor point.
		/// </summary>
		public WorkingMode workingMode=WorkingMode.PushPoint;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemZoomBox;
		private System.Windows.Forms.MenuItem menuItemX2;
		private System.Windows.Forms.MenuItem menuItemX1_2;
		private System.Windows.Forms.MenuItem menuItemY2;
		private System.Windows.Forms.MenuItem menuItemY1_2;
		private System.Windows.Forms.MenuItem menuItemCircle;
		/// <summary>
		/// When non-null, RefreshCursor replaces the cursor's y with this function's value at the
		/// cursor's x.
		/// </summary>
		public Funcion lockFunction=null;
		public Complex startPoint;
		/// <summary>
		/// Key from the previous OnKeyDown, compared with the next one to decide whether the cursor
		/// speeds up.
		/// </summary>
		public Keys lastkey;
		/// <summary>
		/// Pixels per arrow press: 1 on a new key, then 3, 5, 7, 9 and finally capped at 10 while
		/// the same key repeats.
		/// </summary>
		public int velocidadCursor=0;

		public Graph(FormCalc f)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The picture box and label are built in code after InitializeComponent; the label's
			// top at y=160 sits directly under the 160-pixel-high box.
			form=f;

			// Creamos PictureBox
			pictureBoxGraph=new CursorPictureBox();
			pictureBoxGraph.Size=new Size(176,160);
			info=new Label();
			info.Location=new Point(0,160);
			info.Size=new Size(176,15);
			info.Text="Info:";
			this.Controls.Add(pictureBoxGraph);
			this.Controls.Add(info);

			this.Activated+=new EventHandler(Graph_Activated);
			this.KeyPress +=new KeyPressEventHandler(Graph_KeyPress);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing) {
			base.Dispose( disposing );
		}

		/// <summary>
		/// Sizes the bitmap to the picture box and adds one Fix item and one Root item for each
		/// Funcion in picture.objetos, labelled with its expression; each call appends further
		/// items without clearing the existing ones.
		/// </summary>
		public void SetPicture(Picture p) {
			picture=p;
			p.CreateBitmap(pictureBoxGraph.Size.Width,pictureBoxGraph.Size.Height);
			pictureBoxGraph.Image=p.image;
			for(int i=0;i<picture.objetos.Count();i++)
				if(picture.objetos.entradas[i] is Funcion) {
					Funcion f=(Funcion)picture.objetos.entradas[i];
					MenuItem m=new MenuItemFun(f);
					m.Text=f.funcion.GetExpresion();
					m.Click+=new EventHandler(FuncionFixClick);
					menuItemFix.MenuItems.Add(m);
					MenuItem m2=new MenuItemFun(f);
					m2.Text=f.funcion.GetExpresion();
					m2.Click+=new EventHandler(FuncionRootClick);
					menuItemRoot.MenuItems.Add(m2);
				}
		}

		/// <summary>
		/// Unchecks every Fix item first, so at most one stays checked, then toggles: clicking the
		/// locked function unlocks it and any other function becomes the lock.
		/// </summary>
		void FuncionFixClick(object sender, EventArgs a) {
			if(sender is MenuItemFun) {
				MenuItemFun m=(MenuItemFun)sender;
				Funcion f=m.fun;
					foreach(MenuItem i in menuItemFix.MenuItems) 
						i.Checked=false;

					foreach(MenuItem i in menuItemRoot.MenuItems) 
						i.Enabled=true;
				
				if(f==lockFunction) {
					// To unfix
					lockFunction=null;
					m.Checked=false;
				} else {
					lockFunction=f;
					m.Checked=true;
				}
			}
		}
		public void RenderOther(Graphics gr) {
			return;
		}

		/// <summary>
		/// Finds a root near the cursor, moves the cursor onto it and pushes it to the stack as a
		/// Complex labelled "Root".
		/// </summary>
		void FuncionRootClick(object sender, EventArgs a) {
			if(sender is MenuItemFun) {
				MenuItemFun m=(MenuItemFun)sender;
				Funcion f=m.fun;
				double x;

				// Calculamos a partir de la posicion del cursor si no hay bloqueo.
				// Si hay bloqueo, el cursor esta justo sobre la funcion, por lo que
				// hay que estudiar el caso de partir de un mismo valor
				if(lockFunction==null || f==(lockFunction))
					x=f.Root(form,puntoWorldCursor.x);
				else
					x=f.Root2(form,lockFunction,puntoWorldCursor.x);
				
				// y is recomputed from f at the root, so the pushed point lies on the function as
				// evaluated, not at exactly zero.
				double y=f.Eval(form,x);
				Complex c=new Complex(x,y);
				c.SetLabel("Root");
				// The cursor is moved to the root before RefreshCursor, because RefreshCursor
				// reads its world point back from the cursor pixel; the root text goes after it.
				pictureBoxGraph.SetCursor(picture.WorldToView(c));
				RefreshCursor(); // This also sets the cursor
				SetStatusText("Root: X="+FormCalc.ReducedNumber(x)+" Y="+FormCalc.ReducedNumber(y));
				form.pushStack(c);
			}
		}


		public static void CreateGrafica(object obj, System.EventArgs a)
		{
		}		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuGraph = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemRoot = new System.Windows.Forms.MenuItem();
			this.menuItemFix = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemLine = new System.Windows.Forms.MenuItem();
			this.menuItemBox = new System.Windows.Forms.MenuItem();
			this.menuItemCircle = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemX2 = new System.Windows.Forms.MenuItem();
			this.menuItemX1_2 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemY2 = new System.Windows.Forms.MenuItem();
			this.menuItemY1_2 = new System.Windows.Forms.MenuItem();
			this.menuItemZoomBox = new System.Windows.Forms.MenuItem();
			// 
			// menuGraph
			// 
			this.menuGraph.MenuItems.Add(this.menuItem1);
			this.menuGraph.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Done";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuItemRoot);
			this.menuItem2.MenuItems.Add(this.menuItemFix);
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.MenuItems.Add(this.menuItem8);
			this.menuItem2.Text = "View";
			// 
			// menuItemRoot
			// 
			this.menuItemRoot.Text = "Root";
			// 
			// menuItemFix
			// 
			this.menuItemFix.Text = "Fix";
			// 
			// menuItem5
			// 
			this.menuItem5.MenuItems.Add(this.menuItemLine);
			this.menuItem5.MenuItems.Add(this.menuItemBox);
			this.menuItem5.MenuItems.Add(this.menuItemCircle);
			this.menuItem5.Text = "Draw";
			// 
			// menuItemLine
			// 
			this.menuItemLine.Text = "Line";
			this.menuItemLine.Click += new System.EventHandler(this.menuItemLine_Click);
			// 
			// menuItemBox
			// 
			this.menuItemBox.Text = "Box";
			this.menuItemBox.Click += new System.EventHandler(this.menuItemBox_Click);
			// 
			// menuItemCircle
			// 
			this.menuItemCircle.Text = "Circle";
			this.menuItemCircle.Click += new System.EventHandler(this.menuItemCircle_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.MenuItems.Add(this.menuItemX2);
			this.menuItem3.MenuItems.Add(this.menuItemX1_2);
			this.menuItem3.Text = "AxisX";
			// 
			// menuItemX2
			// 
			this.menuItemX2.Text = "*2";
			this.menuItemX2.Click += new System.EventHandler(this.menuItemX2_Click);
			// 
			// menuItemX1_2
			// 
			this.menuItemX1_2.Text = "/2";
			this.menuItemX1_2.Click += new System.EventHandler(this.menuItemX1_2_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.MenuItems.Add(this.menuItem3);
			this.menuItem8.MenuItems.Add(this.menuItem4);
			this.menuItem8.MenuItems.Add(this.menuItemZoomBox);
			this.menuItem8.Text = "Zoom";
			// 
			// menuItem4
			// 
			this.menuItem4.MenuItems.Add(this.menuItemY2);
			this.menuItem4.MenuItems.Add(this.menuItemY1_2);
			this.menuItem4.Text = "AxisY";
			// 
			// menuItemY2
			// 
			this.menuItemY2.Text = "*2";
			this.menuItemY2.Click += new System.EventHandler(this.menuItemY2_Click);
			// 
			// menuItemY1_2
			// 
			this.menuItemY1_2.Text = "/2";
			this.menuItemY1_2.Click += new System.EventHandler(this.menuItemY1_2_Click);
			// 
			// menuItemZoomBox
			// 
			this.menuItemZoomBox.Text = "Box";
			this.menuItemZoomBox.Click += new System.EventHandler(this.menuItemZoomBox_Click);
			// 
			// Graph
			// 
			this.Menu = this.menuGraph;
			this.Text = "Graph";

		}

		/// <summary>
		/// Setting DialogResult to OK is what ends the window when it is shown with ShowDialog.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			this.DialogResult=DialogResult.OK;
		}

		/// <summary>
		/// RefreshCursor runs after drawing, so the stored world point and the label follow the new
		/// view.
		/// </summary>
		private void Render() 
		{
			picture.Render(form,this);
			RefreshCursor();
		}

		private void menuItemX2_Click(object sender, System.EventArgs e)
		{
			// Passes factor 2 to the view's X scaling and redraws; the other three zoom items
			// differ only in axis and factor.
			picture.view.MulX(2);
			Render();
		}

		private void menuItemX1_2_Click(object sender, System.EventArgs e)
		{
			picture.view.MulX(0.5);
			Render();
		}

		private void menuItemY2_Click(object sender, System.EventArgs e)
		{
			picture.view.MulY(2);
			Render();
		}

		private void menuItemY1_2_Click(object sender, System.EventArgs e)
		{
			picture.view.MulY(0.5);
			Render();
		}

		private void Graph_Activated(object sender, System.EventArgs e)
		{
			// Redraws on every activation, once SetPicture has supplied a picture.
			if(picture!=null)
				this.Render();
		}

		public void SetStatusText(string s)
		{
			info.Text=s;
			info.Refresh();
		}

		/// <summary>
		/// Converts the pixel cursor to world coordinates, snaps to lockFunction if set, stores the
		/// result and shows it; the "n" format gives grouped numbers with two decimals in the
		/// current culture, for example 1234.5 as 1,234.50 in en-US.
		/// </summary>
		public void RefreshCursor() {
			Complex c=picture.ViewToWorld(this.pictureBoxGraph.cursorPos);
			// Si la funcion esta bloqueada, hay que ponerse sobre ella
			if(lockFunction!=null) {
				c.y=lockFunction.Eval(form, c.x);
				Point p=picture.WorldToView(c);
				// The pixel cursor moves onto the curve so the crosshair drawn matches the stored
				// point.
				pictureBoxGraph.SetCursor(p);
			}
			puntoWorldCursor=c;
			SetStatusText(String.Format("X={0:n},Y={1:n}",c.x,c.y));
			Graphics.FromImage((Bitmap)picture).Dispose();
			this.pictureBoxGraph.Refresh();
		}
		public void SetModeString(string s) {
			if(s!=null)
				SetStatusText(s);
		}
		/// <summary>
		/// Enter either advances a two-point operation or just pushes the cursor point; each
		/// finishing branch returns workingMode to PushPoint.
		/// </summary>
		public void DoEnter() 
		{
			switch(workingMode) {
				case WorkingMode.CreateLineInicio:
					startPoint=picture.ViewToWorld(this.pictureBoxGraph.cursorPos);
					form.pushStack(startPoint);
					workingMode=WorkingMode.CreateLineFinal;
					SetModeString("Select end point");
					break;
				case WorkingMode.CreateLineFinal:
					form.pushStack(picture.ViewToWorld(this.pictureBoxGraph.cursorPos));
					workingMode=WorkingMode.PushPoint;
					// The mode is reset before the constructor runs, and the constructor consumes
					// the start point pushed earlier plus the end point just pushed.
					itemconstructor(form);
					Renderizable r=(Renderizable)form.popStack();
					picture.Add(r);
					Render();
					SetModeString(null);
					break;	
				case WorkingMode.ZoomFinal:
					form.pushStack(picture.ViewToWorld(this.pictureBoxGraph.cursorPos));
					workingMode=WorkingMode.PushPoint;
					// The stack then holds the first corner, the second corner and the current
					// view, in that order, for ZoomBox.
					form.pushStack(picture.view);
					form.EvalFunction("ZoomBox");
					SetModeString(null);
					Render();
					break;
				default:
					form.pushStack(picture.ViewToWorld(this.pictureBoxGraph.cursorPos));
					break;
			}
		}

		/// <summary>
		/// Keeps the view's width and height and centres them on the world point under pixel (x,y),
		/// then puts the cursor at the box centre; for a view from 0 to 10 and a point at x=12,
		/// minx becomes 7 and maxx 17.
		/// </summary>
		public void CenterView(int x,int y) {
			Point p=new Point(x,y);
			Complex c=picture.ViewToWorld(p);
			// To make the arrow key move the actual view OR center to clicking.
			double dx=picture.view.Width;
			double dy=picture.view.Height;
			picture.view.minx=c.x-dx/2;
			picture.view.maxx=picture.view.minx+dx;
			picture.view.miny=c.y-dy/2;
			picture.view.maxy=picture.view.miny+dy;
			this.pictureBoxGraph.SetXCursor(this.pictureBoxGraph.Width/2);
			this.pictureBoxGraph.SetYCursor(this.pictureBoxGraph.Height/2);
			// Renderizamos.
			this.Render();
		}

		/// <summary>
		/// Arrow keys move the cursor by velocidadCursor pixels; a move past the edge calls
		/// CenterView with the off-screen pixel, so the view scrolls by about half its size
		/// instead.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs arg) {
			if(lastkey==arg.KeyData)
				velocidadCursor=Math.Min(velocidadCursor+2,10);
			else
				velocidadCursor=1;
			int x,y;
			x=this.pictureBoxGraph.GetXCursor();
			y=this.pictureBoxGraph.GetYCursor();
			switch(arg.KeyData) {
				case Keys.Left:
					x=this.pictureBoxGraph.GetXCursor()-velocidadCursor;
					if(x<0) {
						this.CenterView(x,y);
					} else {
						this.pictureBoxGraph.SetXCursor(x);
						this.RefreshCursor();
					}
					break;
				case Keys.Right:
					x=this.pictureBoxGraph.GetXCursor()+velocidadCursor;
					if(x>=this.pictureBoxGraph.Size.Width) {
						this.CenterView(x,y);
					} else {
						this.pictureBoxGraph.SetXCursor(x);
						this.RefreshCursor();
					}
					break;
				case Keys.Up:
					y=this.pictureBoxGraph.GetYCursor()-velocidadCursor;
					if(y<0) {
						this.CenterView(x,y);
					} else {
						this.pictureBoxGraph.SetYCursor(y);
						this.RefreshCursor();
					}
					break;
				case Keys.Down:
					y=this.pictureBoxGraph.GetYCursor()+velocidadCursor;
					if(y>=this.pictureBoxGraph.Size.Height) {
						this.CenterView(x,y);
					} else {
						this.pictureBoxGraph.SetYCursor(y);
						this.RefreshCursor();
					}
					break;
				case Keys.Enter:
					DoEnter();
					break;
			}
			// Stored after handling, so the next key press is compared with this one.
			lastkey=arg.KeyData;
			
		}

		/// <summary>
		/// Skips CreateLineInicio by pushing the cursor as the start point at once; Circle and Box
		/// follow the same path with another constructor.
		/// </summary>
		private void menuItemLine_Click(object sender, System.EventArgs e) {
			itemconstructor=new EvalDelegate(Funciones.Line);
			startPoint=picture.ViewToWorld(this.pictureBoxGraph.cursorPos);
			form.pushStack(startPoint);
			workingMode=WorkingMode.CreateLineFinal;
			SetModeString("Select end point");
		}

		private void menuItemCircle_Click(object sender, System.EventArgs e) {
			itemconstructor=new EvalDelegate(Funciones.Circle);
			startPoint=picture.ViewToWorld(this.pictureBoxGraph.cursorPos);
			form.pushStack(startPoint);
			workingMode=WorkingMode.CreateLineFinal;
			SetModeString("Select end point");
		}

		private void menuItemBox_Click(object sender, System.EventArgs e) {
			itemconstructor=new EvalDelegate(Funciones.Box);
			startPoint=picture.ViewToWorld(this.pictureBoxGraph.cursorPos);
			form.pushStack(startPoint);
			workingMode=WorkingMode.CreateLineFinal;
			SetModeString("Select end point");
		}

		/// <summary>
		/// Pushes the first zoom corner; the next Enter finishes the zoom in DoEnter.
		/// </summary>
		private void menuItemZoomBox_Click(object sender, System.EventArgs e) {
			startPoint=picture.ViewToWorld(this.pictureBoxGraph.cursorPos);
			form.pushStack(startPoint);
			workingMode=WorkingMode.ZoomFinal;
			SetModeString("Select zoom corner");
		}

		private void Graph_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Character 27 is Escape; marking it handled stops it there.
			if(e.KeyChar==(char)27)
				e.Handled=true;
		}
	}
	/// <summary>
	/// Picture box that draws a crosshair at cursorPos; the setters only change the field, so
	/// RefreshCursor calls Refresh to repaint.
	/// </summary>
	public class CursorPictureBox : PictureBox {
	
		public Point cursorPos;

		public int GetXCursor() {
			return cursorPos.X;
		}
		public int GetYCursor() {
			return cursorPos.Y;
		}
		public void SetXCursor(int x) {
			cursorPos.X=x;
		}
		public void SetYCursor(int y) {
			cursorPos.Y=y;
		}

		/// <summary>
		/// Static, so one pen is shared by every instance.
		/// </summary>
		public static Pen lapizCursor=new Pen(Color.Violet);

		public void SetCursor(Point p) {
			cursorPos=p;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint (e);
			// The two lines make a 7-pixel cross centred on the cursor.
			e.Graphics.DrawLine(lapizCursor,cursorPos.X-3,cursorPos.Y,cursorPos.X+3,cursorPos.Y);
			e.Graphics.DrawLine(lapizCursor,cursorPos.X,cursorPos.Y-3,cursorPos.X,cursorPos.Y+3);

		} 
	}

	/// <summary>
	/// Menu item that carries the Funcion its click handler acts on.
	/// </summary>
	public class MenuItemFun : MenuItem {
		public Funcion fun;
		public MenuItemFun(Funcion f) {
			fun=f;
		}
	}


}

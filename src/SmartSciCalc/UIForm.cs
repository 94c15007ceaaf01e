/*
 * Exposes a Windows Forms dialog to calculator scripts as a stack entry. Scripts drive it through
 * EvalMethod: each operation pops the UIForm itself off the FormCalc stack, then its arguments in
 * reverse push order, and may push a result. Controls are created by class name, placed on the
 * form and kept in a name table that later operations and Get/Set use through ICalcControl. A
 * second table holds values stored and recalled by name, and ShowModal or Show run the form after
 * ending the calculator's wait.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using OpenNETCF.Win32;

namespace SmartSciCalc
{
    public class UIForm :EntradaStack
    {
        /// <summary>
        /// Names handed to the function group; EvalMethod also accepts operations not listed here,
        /// such as MODAL, SHOW, SETFOCUS and ENDDIALOG, and matches them case-insensitively.
        /// </summary>
        static public String[] metodos={"TextBox","CheckBox","Label","SetCaption","GetCaption","CreateMenu","GetFocus","Sto","Rcl","Background","Color","ShowControl"};
        public System.Windows.Forms.Form formulario;
        /// <summary>
        /// Maps script-chosen names to controls on formulario; each value must also implement
        /// ICalcControl for the casts in EvalMethod, Get and Set.
        /// </summary>
        public Hashtable controlesPorNombre=new Hashtable();
        /// <summary>
        /// Storage for STO and RCL, keyed by the text of the name entry.
        /// </summary>
        public Hashtable variables=new Hashtable();

        public String caption;
        public UIMenu uiMenu;

        public UIForm()
        {
            formulario=new System.Windows.Forms.Form();
        }

        /// <summary>
        /// A repeated name replaces the table entry, while the earlier control stays in the form's
        /// Controls collection.
        /// </summary>
        public void Add(String nombre,Control c)
        {
            formulario.Controls.Add(c);
            controlesPorNombre[nombre]=c;
        }

        /// <summary>
        /// Scans only direct children of the form and returns null when none of them has focus.
        /// </summary>
        public Control GetFocus()
        {
            foreach(Control control in formulario.Controls)
            {
                if(control.Focused)
                    return control;
            }
            return null;
        }

        /// <summary>
        /// Hashtable order is unspecified, but only one control can have focus, so the result does
        /// not depend on it; null means no named control is focused.
        /// </summary>
        public String GetFocusNombre()
        {
            Control control;
            foreach(String nombre in controlesPorNombre.Keys)
            {
                control=(Control)controlesPorNombre[nombre];
                if(control.Focused)
                    return nombre;
            }
            return null;
        }

        public override String ToString()
        {
            return "<Form>";
        }

        public override String ToStringRecoverable()
        {
            return null;
        }

        public override void BuildGrupoFunciones(GrupoFunciones g)
        {
            g.SetFunciones(metodos);
        }

        /// <summary>
        /// Lets a UIForm be used wherever a Form is expected, as ENDDIALOG does with the entry it
        /// pops.
        /// </summary>
        public static implicit operator Form(UIForm f)
        {
            return f.formulario;
        }

        // funciones scicalc
        public override bool EvalMethod(String op,FormCalc form)
        {
            String s="";
            // Ops are matched upper-cased, so SetCaption and SETCAPTION reach the same case.
            String s2=op.ToUpper();

            ICalcControl calcControl;
            Control control;
            EntradaStack e;
            int x,y,dx,dy,color,modo,size,style;
            System.Windows.Forms.Form f;

            switch(s2)
            {
            case "CREATEMENU":
            {
                // The new UIMenu becomes the form's menu through its implicit MainMenu conversion
                // and is pushed so the script can configure it.
                form.popStack();
                uiMenu=new UIMenu(this);
                formulario.Menu=uiMenu;
                form.pushStack(uiMenu);
                return true;
            }
            case "GETMENU":
            {
                // Pushes the menu stored by CREATEMENU, which is null until that has run.
                form.popStack();
                form.pushStack(uiMenu);
                return true;
            }
        case "BACKGROUND":
        {
            form.popStack();
            // The name comes off first, as in COLOR.
            s=form.popNombre();
            color=(int)form.popStack();
            calcControl=((ICalcControl)controlesPorNombre[s]);
            calcControl.SetBackground(color);
            return true;
        }
        case "COLOR":
        {
            form.popStack();
            s=form.popNombre();
            color=(int)form.popStack();
            calcControl=((ICalcControl)controlesPorNombre[s]);
            calcControl.SetColor(color);
            return true;
        }
        case "SETFONT":
        {
            form.popStack();
            s=form.popNombre();
            // Style is on top: a script that pushed 10, 1, the name and then the form gets size 10
            // and style 1.
            style=(int)form.popStack().ToInteger();
            size=(int)form.popStack().ToInteger();
            calcControl=((ICalcControl)controlesPorNombre[s]);
            calcControl.SetFont(size,style);
            return true;
        }
        case "SHOWCONTROL":
        {
            form.popStack();
            s=form.popNombre();
            modo=(int)form.popStack().ToInteger();
            calcControl=((ICalcControl)controlesPorNombre[s]);
            calcControl.Show(modo);
            return true;
        }
        case "TEXTBOX":
        case "CHECKBOX":
        case "LABEL":
        case "LISTBOX":
        case "COMBOBOX":
        case "NUMBERBOX":
        {
            form.popStack();
            // Arguments come off in reverse: pushing the name, 10, 20, 100, 24 and then the form
            // gives x=10, y=20, dx=100, dy=24.
            dy=(int)form.popStack();
            dx=(int)form.popStack();
            y=(int)form.popStack();
            x=(int)form.popStack();
            s=form.popNombre();
            // The op is passed in its original case, and CreateControlClase upper-cases it before
            // matching.
            AddControl(s,op,x,y,dx,dy);
            return true;
        }
        case "MODAL":
        {
            form.popStack();
            // 1 when the dialog closed with OK, 0 for any other result.
            form.pushStack(new EntradaDouble(ShowModal()?1:0));
            return true;
        }
        case "SHOW":
        {
            form.popStack();
            Show();
            return true;
        }
        case "SETCAPTION":
        {
            form.popStack();
            s=form.popNombre();
            calcControl=((ICalcControl)controlesPorNombre[s]);
            calcControl.SetLabel(form.popStack());
            return true;
        }
        case "STO":
        {
            form.popStack();
            // Unlike the control operations, the name here is the top entry's ToString text, not
            // popNombre.
            s=form.popStack().ToString();
            e=form.popStack();
            // Hashtable.Add throws on a duplicate key, so an existing value is removed first to
            // let STO overwrite it.
            if(variables.ContainsKey(s))
            {
                variables.Remove(s);
            }
            variables.Add(s,e);
            return true;
        }
        case "RCL":
        {
            form.popStack();
            s=form.popStack().ToString();
            form.pushStack((EntradaStack)variables[s]);
            return true;
        }
        case "GETFOCUS":
        {
            form.popStack();
            s=GetFocusNombre();
            if(s!=null)
            {
                // The focused control's name comes back as an expression entry, and EntradaNull
                // stands for no focus.
                form.pushStack(new EntradaExpresion(s));
            }
            else
            {
                form.pushStack(new EntradaNull());
            }
            return true;
        }
        case "SETFOCUS":
        {
            form.popStack();
            s=form.popNombre();
            control=(Control)controlesPorNombre[s];
            // Within EvalMethod this is the only case that checks the name; an unknown one is
            // reported as ErrorCalcNotAName.
            if(control!=null)
            {
                control.Focus();
            }
            else
            {
                FormCalc.Error(ErrorCalc.ErrorCalcNotAName);
            }
            return true;
        }
        case "GETCAPTION":
        {
            form.popStack();
            s=form.popNombre();
            calcControl=((ICalcControl)controlesPorNombre[s]);
            form.pushStack(calcControl.GetLabel());
            return true;
        }
        case "ENDDIALOG":
        {
            // Here the first popped entry is the target UIForm, turned into its Form by the
            // implicit conversion; setting DialogResult on a form shown with ShowDialog closes it.
            f=(Form)(UIForm)form.popStack();
            modo=form.popStack().ToInteger();
            // The integer maps onto DialogResult, e.g. 1 gives OK and 2 gives Cancel, which MODAL
            // then reports as 1 or 0.
            f.DialogResult=(DialogResult)modo;
            return true;
        }
        }
        // False tells the caller the operation is not one of this entry's.
        return false;
        }
    
        public override EntradaStack Get(EntradaStack key)
        {
            // Indexed reads and writes go to the named control's own value through ICalcControl.
            ICalcControl calcControl=(ICalcControl)controlesPorNombre[key.AsNombre()];
            return calcControl.Get();
        }

        public override void Set(EntradaStack key,EntradaStack valor)
        {
            ICalcControl calcControl=(ICalcControl)controlesPorNombre[key.AsNombre()];
            calcControl.Set(valor);
        }

        /// <summary>
        /// Any item text other than OK counts as Cancel.
        /// </summary>
        private void StdMenuItem(Object sender,EventArgs e)
        {
            MenuItem mi=(MenuItem)sender;
            if(mi.Text=="OK")
                formulario.DialogResult=DialogResult.OK;
            else
                formulario.DialogResult=DialogResult.Cancel;
        }

        public void CreateOkCancelMenu()
        {
            // Cancel is added before OK, so it takes the first menu position.
            MainMenu menu=new MainMenu();
            MenuItem mi=new MenuItem();
            mi.Text="Cancel";
            mi.Click+=new EventHandler(StdMenuItem);
            menu.MenuItems.Add(mi);
            mi=new MenuItem();
            mi.Text="OK";
            mi.Click+=new EventHandler(StdMenuItem);
            menu.MenuItems.Add(mi);
            formulario.Menu=menu;
        }

        public bool ShowModal()
        {
            // The calculator's wait is ended before ShowDialog, which blocks until the dialog
            // closes.
            FormCalc.theFormCalc.TerminateWait();
            // A form without a script-made menu gets the OK/Cancel menu, so the user can close it
            // with a result.
            if(formulario.Menu==null)
            {
                CreateOkCancelMenu();
            }
            bool result=formulario.ShowDialog()==DialogResult.OK;
            return result;
        }

        public void Show()
        {
            FormCalc.theFormCalc.TerminateWait();
            // Show returns at once, so the form stays open while the script continues.
            formulario.Show();
        }

        /// <summary>
        /// Matches case-insensitively and returns null for any class name outside the six listed.
        /// </summary>
        public static Control CreateControlClase(String clase)
        {
            Control c=null;
            switch(clase.ToUpper())
            {
            case("TEXTBOX"):
                c=new CalcTextBox();
                break;
            case("CHECKBOX"):
                c=new CalcCheckBox();
                break;
            case("LABEL"):
                c=new CalcLabel();
                break;
            case("LISTBOX"):
                c=new CalcListBox();
                break;
            case("COMBOBOX"):
                c=new CalcComboBox();
                break;
            case("NUMBERBOX"):
                c=new CalcNumberBox();
                break;
            }
            return c;
        }

        /// <summary>
        /// EvalMethod only calls this with one of the six class names the factory knows.
        /// </summary>
        public void AddControl(String nombre,String clase,int x,int y,int dx,int dy)
        {
            Control c=CreateControlClase(clase);
            c.Location=new System.Drawing.Point(x,y);
            c.Size=new Size(dx,dy);
            Add(nombre,c);
        }
    }
}

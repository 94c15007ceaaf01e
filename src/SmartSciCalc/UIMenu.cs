/*
 * Wraps a Windows Forms MainMenu as a stack entry that calculator scripts configure through
 * EvalMethod. The menu starts with one item at index 0, the action, and SETPOPUP adds or updates
 * index 1, the popup whose submenu ADDITEM fills. Items are UIMenuItem objects that hold a code
 * entry next to their text. As in UIForm, each operation first pops the receiver, then its
 * arguments in reverse push order.
 */
namespace SmartSciCalc
{
using System;
using System.Windows.Forms;

public class UIMenu :EntradaStack
{
    /// <summary>
    /// EvalMethod compares op without upper-casing it, so its cases match only upper-case text.
    /// </summary>
    static public String[] metodos={"SetAction","SetPopup","AddItem","Form"};
    public MainMenu menu;
    public UIForm formulario;

    public UIMenu(UIForm f)
    {
        formulario=f;
        menu=new MainMenu();
        // This default item keeps index 0, which SETACTION and the action-text cases rely on.
        UIMenuItem mi=new UIMenuItem(this,"Done",null);
        menu.MenuItems.Add(mi);
    }

    public static implicit operator MainMenu(UIMenu m)
    {
        return m.menu;
    }

    public override bool EvalMethod(String op,FormCalc form)
    {
        EntradaStack e;
        String s;
        UIMenuItem mi=null;

        switch(op)
        {
        case "SETACTION":
        {
            form.popStack();
            // Code is on top of the stack, with the label text beneath it.
            mi=(UIMenuItem)(this.menu.MenuItems[0]);
            EntradaStack code=form.popStack();
            mi.code=code;
            mi.Text=form.popStack().ToUserString();
            return true;
        }
        case "GETACTIONTEXT":
        {
            form.popStack();
            mi=(UIMenuItem)(this.menu.MenuItems[0]);
            form.pushStack(new EntradaString(mi.Text));
            return true;
        }
        case "GETPOPUPTEXT":
        {
            form.popStack();
            // Needs SETPOPUP to have added the second item first.
            mi=(UIMenuItem)(this.menu.MenuItems[1]);
            form.pushStack(new EntradaString(mi.Text));
            return true;
        }
        case "SETACTIONTEXT":
        {
            form.popStack();
            mi=(UIMenuItem)(this.menu.MenuItems[0]);
            mi.Text=form.popStack().ToUserString();
            return true;
        }
        case "SETPOPUPTEXT":
        {
            form.popStack();
            mi=(UIMenuItem)(this.menu.MenuItems[1]);
            mi.Text=form.popStack().ToUserString();
            return true;
        }
        case "SETPOPUP":
        {
            form.popStack();
            e=form.popStack();
            s=form.popStack().ToUserString();
            // The first call adds the popup item; later calls only change its text and code.
            if(menu.MenuItems.Count<2)
            {
                mi=new UIMenuItem(this,s,e);
                menu.MenuItems.Add(mi);
            }
            else
            {
                mi=(UIMenuItem)(this.menu.MenuItems[1]);
                mi.Text=s;
                mi.code=e;
            }
            return true;
        }
        case "ADDITEM":
        {
            form.popStack();
            e=form.popStack();
            s=form.popStack().ToUserString();
            mi=new UIMenuItem(this,s,e);
            ((MenuItem)(this.menu.MenuItems[1])).MenuItems.Add(mi);
            return true;
        }
        case "FORM":
        {
            form.popStack();
            // Pushes back the UIForm this menu was created for.
            form.pushStack(formulario);
            return true;
        }
        }
        return false;
    }
}
}

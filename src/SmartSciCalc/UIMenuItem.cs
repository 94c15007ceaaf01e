using System;
using System.Windows.Forms;

namespace SmartSciCalc {
  public class UIMenuItem : MenuItem {
    public EntradaStack code;
    public UIMenu menu;

    /// <summary>
    /// Menu entry that runs a script in the context of its form.
    /// </summary>
    public UIMenuItem(UIMenu m, string texto, EntradaStack codigo)
    {
      Text = texto; code = codigo; Click += new EventHandler(UIMenuItem_Click);
      menu = m;
    }

    private void UIMenuItem_Click(object sender, System.EventArgs e)
    {
      try {
        FormCalc formCalc = FormCalc.theFormCalc;
        Control focus = (Control) menu.formulario.GetFocus();
        // Records the stack depth and pops back to it afterwards, even if the script leaves extra
        // frames.
        int n = formCalc.Depth();
        formCalc.pushStack(menu.formulario);
        code.Eval(formCalc);
        while (formCalc.Depth() > n) formCalc.popStack();
        if (menu.formulario.formulario != null) menu.formulario.formulario.BringToFront();
        // Restores the focus captured before the script ran.
        if (focus != null) focus.Focus();
      } catch(Exception) {
        FormCalc.Error(ErrorCalc.ErrorCalcInFunction);
      }
    }
  }
}

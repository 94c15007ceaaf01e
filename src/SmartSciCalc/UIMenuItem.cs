/*
 * Defines a menu entry that runs a script when clicked. It evaluates its EntradaStack code with
 * the owning menu's form pushed on the calculator stack, then brings the form to the front and
 * gives focus back to the control that had it.
 */
using System;
using System.Windows.Forms;

namespace SmartSciCalc {
  public class UIMenuItem : MenuItem {
    public EntradaStack code;
    public UIMenu menu;

    public UIMenuItem(UIMenu m, string texto, EntradaStack codigo)
    {
      Text = texto; code = codigo; Click += new EventHandler(UIMenuItem_Click);
      menu = m;
    }

    private void UIMenuItem_Click(object sender, System.EventArgs e)
    {
      FormCalc formCalc = FormCalc.theFormCalc;
      // Records the stack depth and pops back to it afterwards, even if the script leaves extra
      // frames or fails.
      int n = formCalc.Depth();
      try {
        // Focus is captured before the script runs so that it can be restored afterwards.
        Control focus = (Control) menu.formulario.GetFocus();
        formCalc.pushStack(menu.formulario);
        code.Eval(formCalc);
        while (formCalc.Depth() > n) formCalc.popStack();
        if (menu.formulario.formulario != null) menu.formulario.formulario.BringToFront();
        if (focus != null) focus.Focus();
      } catch(Exception) {
        while (formCalc.Depth() > n) formCalc.popStack();
        // Any exception from the script is reported as the calculator's in-function error.
        FormCalc.Error(ErrorCalc.ErrorCalcInFunction);
      }
    }
  }
}

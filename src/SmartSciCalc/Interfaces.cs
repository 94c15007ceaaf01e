/*
 * Declares error codes, modes and contracts shared across the calculator. The interfaces cover
 * evaluating on a FormCalc, key handling, 2D rendering and the entry listener that works the
 * stack. ICalcControl is the surface UIForm uses to reach its named controls.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SmartSciCalc
{
    /// <summary>
    /// Every member has an explicit value, so reordering them does not renumber codes;
    /// FormCalc.Error receives these, e.g. ErrorCalcNotAName when SETFOCUS finds no control by that
    /// name.
    /// </summary>
    public enum ErrorCalc
    {
        ErrorCalcInFunction=0,
        ErrorCalcStringNotFinished=1,
        ErrorCalcNoParm=2,
        ErrorCalcEmptyEntry=3,
        ErrorCalcNotANumber=4,
        ErrorCalcRegisterNotDefined=5,
        ErrorCalcNotAFunction=6,
        ErrorCalcInvalidParameter=7,
        ErrorCalcUnitMatch=8,
        ErrorCalcSyntaxError=9,
        ErrorCalcNotAName=10,
        ErrorCalcInternal=11,
        ErrorCalcNotConvergence=12,
        ErrorCalcInvalidDim=13,
        ErrorCalcNotValue=14,
        ErrorCalcNotInteger=15,
        ErrorCalcNotACollection=16,
    }

    public enum Alineacion
    {
        AlineacionCentro=0,
        AlineacionDerecha=1,
        AlineacionIzquierda=2
    };

    public delegate EntradaStack EvalDelegate(FormCalc form);

    public interface IViewFrame
    {
        void OnStop();
        void OnSetStackFrame(StackFrame frame);
    }

    public interface IEvaluable
    {
        bool OnEnter(FormCalc form);
    }

    public interface IKeyControl
    {
        bool OnKeyPress(FormCalc form,Object sender,KeyPressEventArgs e);
        void _OnKeyDown(KeyEventArgs e);
        void _OnKeyUp(KeyEventArgs e);
    }

    /// <summary>
    /// Only PushPoint is given a value; the rest follow as 1 to 4 in declaration order, so
    /// inserting a member shifts every later value.
    /// </summary>
    public enum WorkingMode
    {
        PushPoint=0,
        CreateLineInicio,
        CreateLineFinal,
        ZoomFinal,
        ZoomOMatic
    };

    internal interface IMedible
    {
        int Width { get; }
        int Height { get; }
    }

    public interface Renderizable
    {
        void Render2D(FormCalc form,int idxIndepend,Picture picture,Graphics gr,Pen penGraph,Graph grafica);
    }

    public interface IEntryListener
    {
        bool errorFlag
        {
            get; set;
        }

        void Eval(String fun,IEvaluable e);
        void EvalFunction(String fun);

        void OnEnter(FormCalc form);
        void Refresh();
        EntradaStack pushStack(EntradaStack s);
        void AddLog(EntradaStack s);
        void AddLog(String s);
        bool ModoExpresion(int n);
        EntradaStack GetReg(int idx);
        EntradaStack popStack();
        void PushUndo();
        void ShowError(Exception e);

        void SetEntradaAlpha(bool f);
        void OnAlturaEntry(int newAltura);
    }

    /// <summary>
    /// UIForm casts values from its name table to this interface, so any control stored under a
    /// name must implement it or the cast throws InvalidCastException.
    /// </summary>
    internal interface ICalcControl
    {
        /// <summary>
        /// UIForm.Get and UIForm.Set forward here after looking up the control by name.
        /// </summary>
        EntradaStack Get();
        void Set(EntradaStack e);
        EntradaStack GetLabel();
        void SetLabel(EntradaStack e);
        void SetStyle(String s);
        String GetStyle();
        bool SetFocus();
        void SetBackground(int c);
        void SetColor(int c);
        /// <summary>
        /// SETFONT passes size and style as integers popped from the stack.
        /// </summary>
        void SetFont(int size,int style);
        void Show(int flag);
    }
}

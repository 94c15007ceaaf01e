/*
 * Provides a single shared debugger window for the interpreter. It keeps a stack of StackFrame
 * objects through push, pop and Recover, and receives each evaluated token through Trace. A token
 * breaks when stepping is on or when it carries a breakpoint. The break shows this form modally at
 * the top frame and the last token, and Step or Go closes it again. Several views share the form
 * as child controls, and only one of them is visible at a time.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Parser;

namespace SmartSciCalc
{
  public class Debuger : System.Windows.Forms.Form
  {
    /// <summary>
    /// Creates the instance on first use; with a protected constructor, outside code gets the
    /// debugger only this way.
    /// </summary>
    public static Debuger GetDebuger()
    {
      if(theDebuger == null)
      {
        theDebuger = new Debuger();
      }
      return theDebuger;
    }
    /// <summary>
    /// Empties the frame stack of the shared instance, creating that instance first if needed.
    /// </summary>
    public static void Reset()
    {
      GetDebuger().stack.Clear();
    }
    public System.Collections.ArrayList stack = new System.Collections.ArrayList();
    /// <summary>
    /// Nonzero while the break dialog is open; BreakProgram then returns false, so traces or errors
    /// during the dialog do not reopen it.
    /// </summary>
    public static int noError = 0; // no error recover
    /// <summary>
    /// Last token given to Trace; BreakProgram needs it non-null and passes it to the source view
    /// as the stop position.
    /// </summary>
    public Parser.ValorStack lastToken = null;
    private Parser.ValorStack theCodeBlock = null;
    private static Debuger theDebuger = null;
    /// <summary>
    /// Set by Step and cleared by Go; while true every traced token breaks, which gives
    /// single-stepping.
    /// </summary>
    public bool forceBreak = false;
    /// <summary>
    /// Layout computed by SetCodeBlock; its context backs RenderContext and MaxTokens.
    /// </summary>
    public SizeClip sizeCode = null;
    private StackFrame theCurrentStackFrame = null;
    
    // Las siguientes líneas son para mostrar la vista del debugger
    private SourceView sourceView = null;
    private ViewStack stackView = null;
    private ViewVarFrameLocal localView = null;
    private ViewVarFrameGlobal globalView = null;
    private ViewCalls callsView = null;
    public Parser.ValorStack currentCodeBlock = null;

    /// <summary>
    /// Every child added to Controls must implement IViewFrame, because the currentStackFrame
    /// setter casts each control to it; only the source view starts visible.
    /// </summary>
    protected Debuger()
    {
      InitializeComponent();

      sourceView = new SourceView(this);
      sourceView.Visible = true;
      
      localView = new ViewVarFrameLocal(this);
      localView.Visible = false;
      
      globalView = new ViewVarFrameGlobal(this);
      globalView.Visible = false;

      stackView = new ViewStack();
      stackView.Visible = false;

      callsView = new ViewCalls(this);
      callsView.Visible = false;

      Controls.Add(sourceView);
      Controls.Add(localView);
      Controls.Add(globalView);
      Controls.Add(stackView);
      Controls.Add(callsView);

      MostrarControl(sourceView);
      this.KeyPress += new KeyPressEventHandler(Debuger_KeyPress);
    }

    void Debuger_KeyPress(object sender, KeyPressEventArgs e)
    {
      e.Handled = true;
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      foreach(Control control in Controls)
      {
        if(control != null)
        {
          // Every view is stretched over the whole client area, so visibility alone decides which
          // one is seen.
          control.Location = new Point(0,0);
          control.Size = new Size(this.ClientSize.Width,this.ClientSize.Height);
        }
      }
    }

    /// <summary>
    /// Records the token, may stop at it, and always returns true.
    /// </summary>
    public bool Trace(Parser.ValorStack v)
    {
      lastToken = v;
      CheckBreakProgram(v);
      return true;
    }
    public bool UserAbort()
    {
      return BreakProgram();
    }

    /// <summary>
    /// The &amp;&amp; skips BreakProgram entirely while any try is active, and true comes back only
    /// when the dialog was actually shown.
    /// </summary>
    public bool Error(CalcException exp)
    {
      // Inside a Try the error is not absorbed, so it reaches the Catch.
      return FormCalc.theFormCalc.nTries == 0 && BreakProgram();
    }

    public RenderContext RenderContext
    {
      get
      {
        if(sizeCode != null)
          return (RenderContext)sizeCode.context;
        
        return null;
      }
    }
    public int MaxTokens
    {
      get
      {
        // Unlike RenderContext, this has no null check, so SetCodeBlock must have run first.
        RenderContext context = ((RenderContext)sizeCode.context);
        return context.Count;
      }
    }
    public void SetCodeBlock(Parser.ValorStack codeBlock, Graphics g)
    {
      // The layout is recomputed only for a different block; passing the same reference reuses the
      // cached sizeCode.
      if(codeBlock != theCodeBlock)
      {
        sizeCode = codeBlock.GetSize(g,null);
        theCodeBlock = codeBlock;
      }
    }
    public StackFrame currentStackFrame
    {
      get {return theCurrentStackFrame;}
      set 
      {
        theCurrentStackFrame = value;
        // Each child view is told of the new frame through OnSetStackFrame.
        foreach(IViewFrame viewFrame in Controls)
        {
          viewFrame.OnSetStackFrame(theCurrentStackFrame);
        }
      }
    }
    protected override void OnActivated(System.EventArgs e)
    {
      base.OnActivated(e);
      BringToFront();
    }
    /// <summary>
    /// Depth-first search of the hijos tree; true if v is codeBlock itself or any descendant, false
    /// once a null branch is reached.
    /// </summary>
    public bool HasValorStack(Parser.ValorStack codeBlock, Parser.ValorStack v) 
    {
      if(codeBlock == v)
      {
        return true;
      }
      if(codeBlock == null)
      {
        return false;
      }
      if(codeBlock.hijos != null)
      {
        foreach(Parser.ValorStack val in codeBlock.hijos)
        {
          if(HasValorStack(val,v))
          {
            return true;
          }
        }
      }
      return false;
    }
    public void CheckBreakProgram(Parser.ValorStack v)
    {
      if(v != null)
      {
        Breakpoint breakPoint = v.BreakPoint;
        // Breakpoint.IsBreak is always true, so any attached breakpoint stops, and so does
        // stepping.
        if(forceBreak || (breakPoint != null && breakPoint.IsBreak))
        {
          BreakProgram();
        }
      }
    }
      // Break program at current instruccion
    public bool BreakProgram()
    {
      if(noError != 0)
        return false;
      
      // With no frame pushed or no token traced, there is nothing to show, so no dialog opens and
      // the result is false.
      if(stack.Count > 0 && lastToken != null)
      {
        currentStackFrame = ((StackFrame)stack[stack.Count-1]);
        currentCodeBlock= currentStackFrame;
        sourceView.OnBreakProgram(lastToken);
        FormCalc.theFormCalc.TerminateWait();
        noError++;
        // Blocks until Step or Go sets DialogResult.
        ShowDialog();
        noError--;
        return true;
      }
      return false;
    }
    // Recovers the stack when doing a return or exiting a code block
    public void Recover(Parser.ValorStack v)
    {
      // Removes frames from the top down to the one whose code is v. For example, [A,B,C] with v =
      // A leaves [A]. If no frame matches, the stack ends up empty.
      for(int k = stack.Count - 1; k >= 0 ; k--)
      {
        if(((StackFrame)stack[k]).code == v)
          break;
        stack.RemoveAt(k);
      }
      currentCodeBlock = v;
    }
    public void push(Parser.ValorStack v,VarFrame frame)
    {
      stack.Add(new StackFrame(v,frame));
    }
    public void pop(Parser.ValorStack v)
    {
      // The argument is not used; the top frame is removed, and an empty stack is left unchanged.
      int k = stack.Count-1;
      if(k<0) return;
      stack.RemoveAt(k);
    }
    private MainMenu mainMenu1;
    private MenuItem menuItemStep;
    private MenuItem menuItem1;
    private MenuItem menuItemGo;
    private MenuItem menuItemLocals;
    private MenuItem menuItemGlobals;
    private MenuItem menuItemStack;
    private MenuItem menuItemCalls;
    private MenuItem menuItemSource;
    private void InitializeComponent()
    {
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuItemStep = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItemGo = new System.Windows.Forms.MenuItem();
      this.menuItemLocals = new System.Windows.Forms.MenuItem();
      this.menuItemGlobals = new System.Windows.Forms.MenuItem();
      this.menuItemSource = new System.Windows.Forms.MenuItem();
      this.menuItemCalls = new System.Windows.Forms.MenuItem();
      this.menuItemStack = new System.Windows.Forms.MenuItem();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.Add(this.menuItemStep);
      this.mainMenu1.MenuItems.Add(this.menuItem1);
      // 
      // menuItemStep
      // 
      this.menuItemStep.Text = "Step";
      this.menuItemStep.Click += new System.EventHandler(this.menuItemStep_Click);
      // 
      // menuItem1
      // 
      this.menuItem1.MenuItems.Add(this.menuItemGo);
      this.menuItem1.MenuItems.Add(this.menuItemLocals);
      this.menuItem1.MenuItems.Add(this.menuItemGlobals);
      this.menuItem1.MenuItems.Add(this.menuItemSource);
      this.menuItem1.MenuItems.Add(this.menuItemCalls);
      this.menuItem1.MenuItems.Add(this.menuItemStack);
      this.menuItem1.Text = "Debug";
      // 
      // menuItemGo
      // 
      this.menuItemGo.Text = "Go";
      this.menuItemGo.Click += new System.EventHandler(this.menuItemGo_Click);
      // 
      // menuItemLocals
      // 
      this.menuItemLocals.Text = "Locals";
      this.menuItemLocals.Click += new System.EventHandler(this.menuItemLocals_Click);
      // 
      // menuItemGlobals
      // 
      this.menuItemGlobals.Text = "Globals";
      this.menuItemGlobals.Click += new System.EventHandler(this.menuItemGlobals_Click);
      // 
      // menuItemSource
      // 
      this.menuItemSource.Text = "Source";
      this.menuItemSource.Click += new System.EventHandler(this.menuItemSource_Click);
      // 
      // menuItemCalls
      // 
      this.menuItemCalls.Text = "Calls";
      this.menuItemCalls.Click += new System.EventHandler(this.menuItemCalls_Click);
      // 
      // menuItemStack
      // 
      this.menuItemStack.Text = "Stack";
      this.menuItemStack.Click += new System.EventHandler(this.menuItem2_Click);
      // 
      // Debuger
      // 
      this.Menu = this.mainMenu1;
      this.Text = "Debugger";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

    }
    /// <summary>
    /// Closes the dialog with forceBreak set, so the next traced token breaks again.
    /// </summary>
    private void menuItemStep_Click(object sender, System.EventArgs e)
    {
      forceBreak = true;
      DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Resumes, so only breakpoints stop execution afterwards.
    /// </summary>
    private void menuItemGo_Click(object sender, System.EventArgs e)
    {
      forceBreak = false;
      DialogResult = DialogResult.OK;
    }
    /// <summary>
    /// Shows only the given view, hides all others and gives it focus.
    /// </summary>
    public void MostrarControl(Control control)
    {
      foreach(Control c in Controls)
      {
        c.Visible = (c == control);
      }
      control.Focus();
    }

    private void menuItemLocals_Click(object sender, System.EventArgs e)
    {
      MostrarControl(localView);
    }

    private void menuItemGlobals_Click(object sender, System.EventArgs e)
    {
      MostrarControl(globalView);
    }

    private void menuItemSource_Click(object sender, System.EventArgs e)
    {
      MostrarControl(sourceView);
    }

    private void menuItem2_Click(object sender, System.EventArgs e)
    {
      MostrarControl(stackView);
    }

    private void menuItemCalls_Click(object sender, System.EventArgs e)
    {
      MostrarControl(callsView);
    }
  }

  public class Breakpoint
  {
    /// <summary>
    /// Always true, so a breakpoint attached to a token always stops there.
    /// </summary>
    public bool IsBreak {get {return true;}}

    public Breakpoint()
    {
    }
  }
}

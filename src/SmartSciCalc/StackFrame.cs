/*
 * Pairs a code block with its variables; the implicit conversions let a StackFrame stand in
 * wherever a ValorStack or VarFrame is wanted, giving code or variables respectively.
 */
using Parser;

namespace SmartSciCalc
{
	/// <summary>
	/// Summary description for StackFrame.
	/// </summary>
    public class StackFrame
    {
		
        public ValorStack code;
        public VarFrame variables;

        public StackFrame(ValorStack vs,VarFrame frame)
        {
            code = vs;
            variables = frame;
        }

        public static implicit operator ValorStack(StackFrame s)
        {
            return s.code;
        }

        public static implicit operator VarFrame(StackFrame s)
        {
            return s.variables;
        }
    }
}

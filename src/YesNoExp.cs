/*
 * Holds a yes/no setting that is either a fixed boolean or bound to an expression. setVal reads
 * 'Y' or 'N' as a literal and otherwise resolves an expression id through the task. Once an
 * expression is bound, getVal evaluates it on every call and ignores the literal.
 */
using System;

namespace browserClient
{
    class YesNoExp
    {
        protected internal YesNoExp(bool defaultVal)
        {
            value_ = defaultVal;
            exp = null;
        }
        
        protected internal virtual void  setVal(Task task, System.String strVal)
        {
            // strVal must be non-empty, and only its first character decides the case.
            char ch = strVal[0];
            if (ch == 'Y')
                value_ = true;
            else if (ch == 'N')
                value_ = false;
            else
            {
                int expId = XMLparser.getInt(strVal);
                if (task != null)
                    this.exp = task.getExpById(expId);
            }
        }
        
        protected internal virtual bool getVal()
        {
            if (exp != null)
            {
                return DisplayConvertor.toBoolean(exp.evaluate('L', 0, true, '0'));
            }
            return value_;
        }
        
        protected internal virtual bool isServerExp()
        {
            return exp != null && exp.computedByServerOnly();
        }
        
        protected internal virtual bool isClientExp()
        {
            return exp != null && exp.computedByClientOnly();
        }
        
        private bool value_;
        private Expression exp;
    }
}

/*
 * Interprets compiled expressions, stored as byte arrays, against a task's fields, records, forms
 * and environment, and returns a typed ExpVal. The static eval builds an evaluator and an
 * ExpStrTracker over a copy of the bytes. execExpression reads each opcode, reads literals and
 * field references directly, evaluates argument subexpressions onto a shared value stack, and
 * calls execOperation, which pops them, computes a result and pushes it back. Conditional opcodes
 * instead queue DynamicOperation entries that make execExpression evaluate or skip the
 * subexpressions that follow. A null flag on the tracker, raised by null values when null
 * arithmetic is on, marks the final result null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace browserClient
{
    /// <summary>
    /// Stack-based interpreter meant for a single eval call. eval sets expTask_ on a fresh
    /// instance, and every field, ancestor and generation lookup below reads that task.
    /// </summary>
    class ExpressionEvaluator
    {
        /// <summary>
        /// Compared with forceExit() of the last run-time event's user event in eval_op_editget; on
        /// a match the edit value reads as null.
        /// </summary>
        private const char FORCE_EXIT_RECORD_PRE = 'R';
        /// <summary>
        /// Internal wildcard marker for eval_op_like. Each unescaped '*' in the mask is replaced by
        /// this control character, so an escaped literal '*' stays distinct from the wildcard.
        /// </summary>
        private static char ASTERISK_CHR = (char)1;
        /// <summary>
        /// Same role as ASTERISK_CHR, but for '?'. op_like_cmp and op_like_map let it match any
        /// single character.
        /// </summary>
        private static char QUESTION_CHR = (char)2;
        /// <summary>
        /// Generation number with a special meaning. getTaskGeneration_ maps it to the events
        /// manager's current task, falling back to expTask_. getField_ maps it to the context
        /// task's current field, and eval_op_this returns it.
        /// </summary>
        private const int TRIGGER_TASK = 500000;
        /// <summary>
        /// Null after the constructor. eval assigns it before execExpression runs, and the
        /// operation helpers dereference it without checking.
        /// </summary>
        private Task expTask_;
        /* current task in which the expression is being evaluated */
        private Encoding encoding;
        /// <summary>
        /// Source of every other service used here; the constructor reads the display convertor,
        /// GUI manager and byte-mode helper from it once.
        /// </summary>
        private readonly ClientManager clientManager;
        private readonly DisplayConvertor displayConvertor;
        private readonly GUIManager guiManager;
        /// <summary>
        /// Byte-mode string helpers (lenB, midB, leftB and the like), used when special ANSI mode
        /// is on or an operand is not 'U'. Also supplies isDigit for the parsers below.
        /// </summary>
        private readonly UtilStrByteMode utilStrByteMode_;
        /// <summary>
        /// Null unless isLocaleDefLangJPN() held at construction. Opcodes 343 to 354 test it and
        /// fall back to a null or pass-through result.
        /// </summary>
        private readonly ExpressionLocalJpn expressionLocalJpn;
        protected internal ExpressionEvaluator(ClientManager clientManager_)
        {
            clientManager = clientManager_;
            displayConvertor = clientManager.getDisplayConvertor();
            guiManager = clientManager.getGUIManager();
            utilStrByteMode_ = clientManager.getUtilStrByteMode();
            if (utilStrByteMode_.isLocaleDefLangJPN())
            {
                expressionLocalJpn = new ExpressionLocalJpn(this, clientManager);
            }
            else
            {
                expressionLocalJpn = null;
            }
        }

        /// <summary>
        /// Decodes one basic item (opcode 1 to 8) at the tracker's position and advances past it.
        /// Strings and numbers come from inline bytes, booleans from a 2-byte flag, opcode 1 from a
        /// field of expTask_, and opcode 2 from an item number computed by the task. Any other
        /// value returns an ExpVal with attribute ' '. The byte layouts read here must match the
        /// skip lengths in ExpStrTracker.skipOperator.
        /// </summary>
        private ExpVal getExpBasicValue(ExpStrTracker expStrTracker, int attr)
        {
            ExpVal expTmpVal = new ExpVal();
            Field expField;
            string value_;
            int length;
            int vecIdx;
            int idx;
            bool nullAllowed = false;

            switch (attr)
            {
                case 3:
                case 4:
                    // Inline Unicode literal: a 4-byte character count, then the characters, then
                    // a second length-prefixed block that is read only to move past it.
                    expTmpVal.Attr_ = 'U';
                    length = expStrTracker.get4ByteNumber();
                    expTmpVal.strVal_ = expStrTracker.getString(length, true, true);
                    length = expStrTracker.get4ByteNumber();
                    // updateIdx is true, so this advances by length bytes and discards the text;
                    // skipOperator skips the same block.
                    expStrTracker.getString(length, true, false);
                    break;
                case 5:
                case 6:
                case 7:
                    // Inline number: a 2-byte byte count followed by that many bytes, handed to
                    // NUM_TYPE.
                    expTmpVal.Attr_ = 'N';
                    length = expStrTracker.get2ByteNumber();
                    expTmpVal.mgNumVal_ = expStrTracker.getMagicNumber(length, true);
                    break;
                case 8:
                    expTmpVal.Attr_ = 'B';
                    // Only the exact value 1 gives true; every other 2-byte value gives false.
                    if (expStrTracker.get2ByteNumber() == 1)
                    {
                        expTmpVal.boolVal_ = true;
                    }
                    else
                    {
                        expTmpVal.boolVal_ = false;
                    }
                    break;
                case 1:
                    // Two 2-byte indices. The second is 1-based, hence idx - 1 in the field lookup
                    // below.
                    vecIdx = expStrTracker.getVarIdx();
                    idx = expStrTracker.getVarIdx();
                    expField = expTask_.getField(vecIdx, idx - 1, true);
                    expTmpVal.Attr_ = expField.getType();
                    // A field counts as null only when its type is 'V' or it allows nulls. A null
                    // flag on a field that does not allow nulls is ignored.
                    nullAllowed = expField.getType() == 'V' || expField.nullAllowed();
                    expTmpVal.isNull_ = expField.isNull() && nullAllowed;
                    // Keeps the null state from before the null-arithmetic override below; opcode
                    // 179 consults it.
                    expTmpVal.originalNull_ = expTmpVal.isNull_;
                    value_ = expField.getValue(true);
                    // When the owning task's null arithmetic is 'U' and the field still yields a
                    // value, that value is used as non-null, so arithmetic proceeds instead of
                    // propagating null.
                    if (value_ != null && expTmpVal.isNull_ && expField.getTask().getNullArithmetic() == 'U')
                        expTmpVal.isNull_ = false;
                    switch (expTmpVal.Attr_)
                    {
                        case 'U':
                        case 'A':
                            expTmpVal.strVal_ = value_;
                            break;
                        case 'O':
                        case 'V':
                            // A 'V' value also remembers its field, so the vector operations can
                            // later read the cell type and cell values from it.
                            if (expTmpVal.Attr_ == 'V')
                            {
                                expTmpVal.vectorField = expField;
                            }
                            expTmpVal.strVal_ = value_;
                            // copyAndCheckBlobPrefix may return null, and the value is then marked
                            // null. Otherwise the string keeps its prefix, and convertExpVal
                            // strips it when a string is expected.
                            expTmpVal.strVal_ = clientManager.getXMLParser().copyAndCheckBlobPrefix(expTmpVal.strVal_, expTmpVal.Attr_, expField.IsContentUnicode(),
                                expTmpVal.Attr_, true, expField.getCellsType());
                            if (expTmpVal.strVal_ == null)
                            {
                                expTmpVal.isNull_ = true;
                                expTmpVal.includeBlobPrefix = false;
                            }
                            else
                            {
                                expTmpVal.includeBlobPrefix = true;
                            }
                            break;
                        case 'D':
                        case 'N':
                        case 'T':
                            // A null field value leaves mgNumVal_ null. The numeric operators use
                            // mgNumVal_ == null as their null test.
                            if (value_ == null)
                            {
                                expTmpVal.mgNumVal_ = null;
                            }
                            else
                            {
                                expTmpVal.mgNumVal_ = new NUM_TYPE(value_, clientManager);
                            }
                            break;
                        case 'B':
                        case 'L':
                            // A null field value leaves boolVal_ at its default, false.
                            if (value_ != null)
                            {
                                expTmpVal.boolVal_ = DisplayConvertor.toBoolean(value_);
                            }
                            break;

                        default:
                            break;
                    }
                    break;
                case 2:
                    vecIdx = expStrTracker.getVarIdx();
                    idx = expStrTracker.getVarIdx();
                    // ctl_itm_4_parent_vee turns the pair of indices into one item number, which
                    // becomes the numeric value of this item.
                    idx = expTask_.ctl_itm_4_parent_vee(vecIdx, idx);
                    constructMagicNum(expTmpVal, idx);
                    break;
                default:
                    break;
            }
            return expTmpVal;
        }

        /// <summary>
        /// Opcodes 8 and below, including 0 and negative values, are basic items read by
        /// getExpBasicValue rather than dispatched through ExpressionDict.
        /// </summary>
        public static bool isBasicItem(int opCode)
        {
            bool isBasicItem_ = false;
            if (opCode <= 8)
            {
                isBasicItem_ = true;
            }
            return isBasicItem_;
        }

        /*
        * ~Description" Check variable argument list
        */
        private bool isVarArgList(ExpressionDict.ExpDesc expDesc)
        {
            // if number of arguments is negative than the arguments list is variable
            if (expDesc.ArgCount_ < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Executes one operator. Arguments were pushed left to right, so the rightmost one is
        /// popped first (value2 before value1). The result is converted to expectedType and pushed,
        /// and a null result raises the tracker's null flag. Conditional opcodes push nothing here;
        /// they append DynamicOperation entries to addedOpers instead. An unknown opcode returns
        /// without pushing.
        /// </summary>
        private void execOperation(int opCode, ExpStrTracker expStrTracker, Stack valStack,
            System.Collections.ArrayList addedOpers, char expectedType)
        {
            ExpVal value1;
            ExpVal value2;
            ExpVal value3;
            ExpVal value4;
            ExpVal resVal = new ExpVal();
            ExpVal[] parmVals;
            DynamicOperation dynamicOper;
            // Stays true when resVal is this operator's result. The conditional cases clear it
            // because their value comes from a branch that execExpression evaluates afterwards.
            bool skipEval = true;
            int parmNum = 0;
            // When true, the length, substring and search functions work on bytes through
            // utilStrByteMode_, even for 'U' operands.
            bool special_ansi = clientManager.getEnvironment().getSpecialAnsiExpression();
            int tmpVal;
            int j;
            int k;
            int num1;
            int size;
            int position;
            PIC tmpPic;

            // ArgCount_ below zero marks a variable argument list (see isVarArgList).
            // ArgEvalCount_ is the number of leading arguments execExpression evaluates before
            // dispatch.
            ExpressionDict.ExpDesc expDesc = ExpressionDict.expDesc[opCode];

            // These opcodes evaluate their argument list here. A variable list reads its count
            // from the one byte right after the opcode, which is the same byte skipOperator reads
            // for such opcodes.
            if (opCode == 79 || opCode == 80 || opCode == 273 ||
                opCode == 283 || opCode == 284 || opCode == 377 ||
                opCode == 462 || opCode == 496 || opCode == 338 ||
                opCode == 549)
            {
                if (expDesc.ArgCount_ > 0 || isVarArgList(expDesc))
                {
                    if (isVarArgList(expDesc))
                    {
                        parmNum = expStrTracker.get1ByteNumber();
                    }
                    else
                    {
                        parmNum = expDesc.ArgEvalCount_;
                    }
                    // Each argument is a full subexpression, evaluated with the caller's expected
                    // type and left on the stack.
                    for (j = 0; j < parmNum; ++j)
                    {
                        // A SystemException from an argument stops collecting. j then stays below
                        // parmNum, so the count is not pushed and the problem is logged instead.
                        try
                        {
                            execExpression(expStrTracker, valStack, expectedType);
                        }
                        catch (SystemException)
                        {
                            //end of arguments
                            break;
                        }
                    }
                    // The count is pushed as a boxed int on top of the arguments. The handlers for
                    // these opcodes pop it first, cast it to int, then pop that many ExpVal
                    // entries.
                    if (isVarArgList(expDesc) && j == parmNum)
                    {
                        valStack.Push(parmNum);
                    }
                    else
                    {
                        clientManager.writeErrorToLog("ExpressionEvaluator.execOperation() there is problem with arguments of " +
                            opCode + "(see ExpressionDict for name)");
                    }
                }
            }

            switch (opCode)
            {
                case 15: // +
                    // The right operand was pushed last, so it comes off the stack first.
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    // The null flag follows whether NUM_TYPE returned null; no operand test is
                    // made here.
                    resVal.mgNumVal_ = NUM_TYPE.add(value1.mgNumVal_, value2.mgNumVal_);
                    resVal.Attr_ = 'N';
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    break;
                case 16: // -
                    // Popping value2 first keeps a - b in source order: for 7 - 2, value1 is 7 and
                    // value2 is 2.
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.sub(value1.mgNumVal_, value2.mgNumVal_);
                    resVal.Attr_ = 'N';
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    break;
                case 17: // *
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.mul(value1.mgNumVal_, value2.mgNumVal_);
                    resVal.Attr_ = 'N';
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    break;
                case 18: // /
                    // value1 is the dividend and value2 the divisor.
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.div(value1.mgNumVal_, value2.mgNumVal_);
                    resVal.Attr_ = 'N';
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    break;
                case 19: // %
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.mod(value1.mgNumVal_, value2.mgNumVal_);
                    resVal.Attr_ = 'N';
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    break;
                // Unary negation. num_neg changes the popped operand in place, then a new NUM_TYPE
                // copy becomes the result. Any null operand gives a null number.
                case 20:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'N';
                    if (value1.mgNumVal_ == null)
                    {
                        setNull(resVal, 'N');
                    }
                    else
                    {
                        value1.mgNumVal_.num_neg();
                        resVal.mgNumVal_ = new NUM_TYPE(value1.mgNumVal_, clientManager);
                    }
                    break;
                // Three numeric arguments. A copy of the first goes through num_fix with the
                // second as position, then num_trunc with the third as size. Any null argument
                // gives a null number.
                case 21:
                    value3 = (ExpVal)valStack.Pop();
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'N';
                    if (value1.mgNumVal_ == null || value2.mgNumVal_ == null || value3.mgNumVal_ == null)
                    {
                        setNull(resVal, 'N');
                    }
                    else
                    {
                        resVal.mgNumVal_ = new NUM_TYPE(value1.mgNumVal_, clientManager);

                        position = value2.mgNumVal_.NUM_2_LONG();
                        resVal.mgNumVal_.num_fix(position);

                        size = value3.mgNumVal_.NUM_2_LONG();
                        resVal.mgNumVal_.num_trunc(size);
                    }
                    break;
                // Same as the previous case, except that the last step is round(size) instead of
                // num_trunc.
                case 22:
                    value3 = (ExpVal)valStack.Pop();
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'N';
                    if (value1.mgNumVal_ == null || value2.mgNumVal_ == null || value3.mgNumVal_ == null)
                    {
                        setNull(resVal, 'N');
                    }
                    else
                    {
                        resVal.mgNumVal_ = new NUM_TYPE(value1.mgNumVal_, clientManager);

                        position = value2.mgNumVal_.NUM_2_LONG();
                        resVal.mgNumVal_.num_fix(position);

                        size = value3.mgNumVal_.NUM_2_LONG();
                        resVal.mgNumVal_.round(size);

                    }
                    break;
                // Equality. Two nulls compare as equal; exactly one null throws NullValueException
                // and gives false. The null flag is then cleared, so a comparison of this kind
                // never makes the expression null.
                case 23: //  ==
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'B';
                    try
                    {
                        resVal.boolVal_ = val_cmp_any(value1, value2, false, clientManager) == 0;
                    }
                    catch (NullValueException)
                    {
                        resVal.boolVal_ = false;
                    }
                    expStrTracker.resetNullResult();
                    break;
                // Mirrors the previous case. One null side gives true, two nulls give false, and
                // the null flag is cleared.
                case 24:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'B';
                    try
                    {
                        resVal.boolVal_ = !(val_cmp_any(value1, value2, false, clientManager) == 0);
                    }
                    catch (NullValueException)
                    {
                        resVal.boolVal_ = true;
                    }
                    expStrTracker.resetNullResult();
                    break;
                // value1 <= value2 using a full comparison. A one-sided null gives a null boolean,
                // and the flag raised by that operand stays set. Cases 26 to 28 do the same for <,
                // >= and >.
                case 25:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'B';
                    try
                    {
                        resVal.boolVal_ = val_cmp_any(value1, value2, true, clientManager) <= 0;
                    }
                    catch (NullValueException)
                    {
                        setNull(resVal, 'B');
                    }
                    break;
                case 26:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'B';
                    try
                    {
                        resVal.boolVal_ = val_cmp_any(value1, value2, true, clientManager) < 0;
                    }
                    catch (NullValueException)
                    {
                        setNull(resVal, 'B');
                    }
                    break;
                case 27:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'B';
                    try
                    {
                        resVal.boolVal_ = val_cmp_any(value1, value2, true, clientManager) >= 0;
                    }
                    catch (NullValueException)
                    {
                        setNull(resVal, 'B');
                    }
                    break;
                case 28:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'B';
                    try
                    {
                        resVal.boolVal_ = val_cmp_any(value1, value2, true, clientManager) > 0;
                    }
                    catch (NullValueException)
                    {
                        setNull(resVal, 'B');
                    }
                    break;
                // Logical negation reuses the popped ExpVal as the result, so its null flag is
                // kept.
                case 29:
                    resVal = (ExpVal)valStack.Pop();
                    resVal.boolVal_ = !(resVal.boolVal_);
                    break;
                // Short circuit on the first operand. If it is true, one following subexpression
                // is skipped (172) and true is pushed. If it is false, the following subexpression
                // is evaluated (171) and its value becomes the result, so nothing is pushed here.
                case 30:
                    resVal = (ExpVal)valStack.Pop();
                    //Push DynamicOparation for the arguments.Only what will be computed will be
                    //kept in the stack.
                    dynamicOper = new DynamicOperation();
                    dynamicOper.argCount_ = 1;
                    if (resVal.boolVal_)
                    {
                        dynamicOper.opCode_ = 172;
                        dynamicOper.argCount_ = 1;
                        addedOpers.Add(dynamicOper);
                    }
                    else
                    {
                        dynamicOper.opCode_ = 171;
                        dynamicOper.argCount_ = 0;
                        addedOpers.Add(dynamicOper);
                        skipEval = false;
                    }
                    break;
                case 31:
                    resVal = (ExpVal)valStack.Pop();
                    // Mirror of the previous case. A false first operand skips the second and
                    // pushes false; a true one evaluates the second, and that value is the result.
                    dynamicOper = new DynamicOperation();
                    if (!resVal.boolVal_)
                    {
                        dynamicOper.opCode_ = 172;
                        dynamicOper.argCount_ = 1;
                        addedOpers.Add(dynamicOper);
                    }
                    else
                    {
                        dynamicOper.opCode_ = 171;
                        dynamicOper.argCount_ = 0;
                        addedOpers.Add(dynamicOper);
                        skipEval = false;
                    }
                    break;
                // Choice between two following subexpressions. execExpression processes addedOpers
                // in order. A true condition evaluates the first and skips the second; a false one
                // skips the first and evaluates the second. Only the chosen branch pushes a value.
                case 32:
                    value1 = (ExpVal)valStack.Pop();
                    if (value1.boolVal_)
                    {
                        dynamicOper = new DynamicOperation();
                        dynamicOper.opCode_ = 171;
                        dynamicOper.argCount_ = 0;
                        addedOpers.Add(dynamicOper);
                        dynamicOper = new DynamicOperation();
                        dynamicOper.opCode_ = 172;
                        dynamicOper.argCount_ = 1;
                        addedOpers.Add(dynamicOper);
                    }
                    else
                    {
                        dynamicOper = new DynamicOperation();
                        dynamicOper.opCode_ = 172;
                        dynamicOper.argCount_ = 1;
                        addedOpers.Add(dynamicOper);
                        dynamicOper = new DynamicOperation();
                        dynamicOper.opCode_ = 171;
                        dynamicOper.argCount_ = 0;
                        addedOpers.Add(dynamicOper);
                    }
                    skipEval = false;
                    break;
                // Length. Counts bytes through lenB in special ANSI mode or for non-'U' text, and
                // characters for 'U'. A null string gives a null number.
                case 33:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'N';
                    if (value1.strVal_ == null)
                    {
                        setNull(resVal, 'N');
                    }
                    else
                    {
                        resVal.mgNumVal_ = new NUM_TYPE(clientManager);
                        if ((special_ansi) || value1.Attr_ != 'U')
                        {
                            resVal.mgNumVal_.NUM_4_LONG(utilStrByteMode_.lenB(value1.strVal_));
                        }
                        else
                        {
                            resVal.mgNumVal_.NUM_4_LONG(value1.strVal_.Length);
                        }
                    }
                    break;
                // Concatenation. Only a 'U' operand with a null string makes the result null; a
                // null string of any other type counts as empty. The result is 'U'.
                case 34:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'U';
                    if (value1.Attr_ == 'U' && value1.strVal_ == null || value2.Attr_ == 'U' && value2.strVal_ == null)
                    {
                        setNull(resVal, 'U');
                    }
                    else
                    {
                        resVal.strVal_ = (value1.strVal_ == null ? "" : value1.strVal_) +
                         (value2.strVal_ == null ? "" : value2.strVal_);
                    }
                    break;
                // Substring with a 1-based start. For ('ABCDEF', 2, 3), num1 is 1 and size is 3,
                // giving 'BCD'. Starts at or below 1 begin at index 0. Byte mode uses midB and
                // returns 'A'.
                case 35:
                    value3 = (ExpVal)valStack.Pop();
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = value1.Attr_;
                    if (value2.mgNumVal_ == null || value3.mgNumVal_ == null || value1.strVal_ == null)
                    {
                        setNull(resVal, resVal.Attr_);
                    }
                    else
                    {
                        num1 = (value2.mgNumVal_.NUM_2_LONG());
                        num1 = (num1 <= 1) ? (0) : (num1 - 1);/* base1 */
                        size = (value3.mgNumVal_.NUM_2_LONG());

                        if (special_ansi || value1.Attr_ != 'U')
                        {
                            resVal.Attr_ = 'A';
                            resVal.strVal_ = utilStrByteMode_.midB(value1.strVal_, num1, size);
                        }
                        else
                        {
                            // The length is clamped to what remains after the start, and to zero
                            // when the start lies past the end.
                            int tmpSize = value1.strVal_.Length - num1;
                            if (tmpSize < size)
                            {
                                size = tmpSize;
                            }
                            if (size < 0)
                            {
                                size = 0;
                            }
                            // Substring can still throw when the start is beyond the text. For
                            // example, 'ABC' with start 10 gives num1 9 and size 0; the handler
                            // then returns ''.
                            try
                            {
                                resVal.strVal_ = value1.strVal_.Substring(num1, (num1 + size) - (num1));
                            }
                            catch (System.ArgumentOutOfRangeException)
                            {
                                if (num1 > value1.strVal_.Length)
                                {
                                    resVal.strVal_ = "";
                                }
                                else if (num1 + size > value1.strVal_.Length)
                                {
                                    resVal.strVal_ = value1.strVal_.Substring(num1);
                                }
                            }
                        }
                        // Guarantees a non-null string for non-null input, since midB or the
                        // handler may leave it null.
                        if (resVal.strVal_ == null)
                        {
                            resVal.strVal_ = "";
                        }
                    }
                    break;
                // Left part. The count is clamped to 0..length, so ('ABC', 5) gives 'ABC' and
                // ('ABC', -1) gives ''. Byte mode uses leftB and returns 'A'.
                case 36:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = value1.Attr_;
                    if (value2.mgNumVal_ == null || value1.strVal_ == null)
                    {
                        setNull(resVal, resVal.Attr_);
                    }
                    else
                    {
                        num1 = (value2.mgNumVal_.NUM_2_LONG());
                        if (special_ansi || value1.Attr_ != 'U')
                        {
                            resVal.Attr_ = 'A';
                            resVal.strVal_ = utilStrByteMode_.leftB(value1.strVal_, num1);
                            if (resVal.strVal_ == null)
                            {
                                resVal.strVal_ = "";
                            }
                        }
                        else
                        {
                            if (num1 > value1.strVal_.Length)
                            {
                                num1 = value1.strVal_.Length;
                            }
                            if (num1 < 0)
                            {
                                num1 = 0;
                            }
                            try
                            {
                                resVal.strVal_ = value1.strVal_.Substring(0, num1);
                            }
                            catch (System.ArgumentOutOfRangeException)
                            {
                                resVal.strVal_ = "";
                            }
                        }
                    }
                    break;
                // Right part. The count is clamped as for the left part, then the text is taken
                // from length - count; ('ABCDEF', 2) starts at 4 and gives 'EF'.
                case 37:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = value1.Attr_;
                    if (value2.mgNumVal_ == null || value1.strVal_ == null)
                    {
                        setNull(resVal, resVal.Attr_);
                    }
                    else
                    {
                        num1 = (value2.mgNumVal_.NUM_2_LONG());
                        if (special_ansi || value1.Attr_ != 'U')
                        {
                            resVal.Attr_ = 'A';
                            resVal.strVal_ = utilStrByteMode_.rightB(value1.strVal_, num1);
                            if (resVal.strVal_ == null)
                            {
                                resVal.strVal_ = "";
                            }
                        }
                        else
                        {
                            if (num1 > value1.strVal_.Length)
                            {
                                num1 = value1.strVal_.Length;
                            }
                            if (num1 < 0)
                            {
                                num1 = 0;
                            }
                            int start = value1.strVal_.Length - num1;
                            try
                            {
                                resVal.strVal_ = value1.strVal_.Substring(start);
                            }
                            catch (System.ArgumentOutOfRangeException)
                            {
                                resVal.strVal_ = "";
                            }
                        }
                    }
                    break;
                // Repeat. The total is capped at 32767 characters, rounded down to whole copies.
                // 'AB' repeated 20000 times asks for 40000; the cap gives (32767 / 2) * 2 = 32766,
                // which is 16383 copies.
                case 38:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'U';
                    if (value2.mgNumVal_ == null || value1.strVal_ == null)
                    {
                        setNull(resVal, 'U');
                    }
                    else
                    {
                        int strLen = value1.strVal_.Length;
                        int times = (value2.mgNumVal_.NUM_2_LONG());
                        if (times < 0)
                        {
                            times = 0;
                        }
                        size = strLen * times;
                        if (size > 32767)
                        {
                            size = (32767 / strLen) * strLen;
                        }

                        // An empty source gives size 0, so this block is skipped and the
                        // empty-string default below applies. Negative counts were already raised
                        // to 0.
                        if (size > 0)
                        {
                            if (strLen <= 0)
                            {
                                resVal.strVal_ = "";
                            }
                            else if (size == 1)
                            {
                                resVal.strVal_ = value1.strVal_;
                            }
                            else
                            {
                                StringBuilder sb = new StringBuilder(size);
                                // Appends size / strLen copies.
                                while (size > 0)
                                {
                                    sb.Append(value1.strVal_);
                                    size -= strLen;
                                }
                                resVal.strVal_ = sb.ToString();
                            }
                        }

                        if (resVal.strVal_ == null)
                        {
                            resVal.strVal_ = "";
                        }
                    }
                    break;
                // Position of value2 in value1, 1-based, or 0 when absent: ('ABCD', 'CD') gives
                // IndexOf 2, returned as 3. In character mode an empty search string gives 0.
                case 39:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    int index = 0;
                    resVal.Attr_ = 'N';
                    if (value1.strVal_ == null || value2.strVal_ == null)
                    {
                        setNull(resVal, 'N');
                    }
                    else
                    {
                        resVal.mgNumVal_ = new NUM_TYPE(clientManager);
                        if (special_ansi || (value1.Attr_ != 'U' && value2.Attr_ != 'U'))
                        {
                            index = utilStrByteMode_.instrB(value1.strVal_, value2.strVal_);
                        }
                        else
                        {
                            if (value2.strVal_.Length == 0)
                            {
                                resVal.mgNumVal_.NUM_4_LONG(index);
                                // This break leaves the switch with the result already set to 0.
                                break;
                            }
                            index = value1.strVal_.IndexOf(value2.strVal_);
                            if (index < 0)
                                index = 0;
                            else
                                index += 1;
                        }

                        resVal.mgNumVal_.NUM_4_LONG(index);
                    }
                    break;
                // Trims spaces: 40 trims both ends, 41 leading spaces only, 42 trailing spaces
                // only. An 'A' operand stays 'A'; every other type becomes 'U'.
                case 40:
                case 41:
                case 42:
                    value1 = (ExpVal)valStack.Pop();
                    if (value1.Attr_ == 'A')
                    {
                        resVal.Attr_ = 'A';
                    }
                    else
                    {
                        resVal.Attr_ = 'U';
                    }
                    if (value1.strVal_ == null)
                    {
                        setNull(resVal, resVal.Attr_);
                    }
                    else
                    {
                        switch (opCode)
                        {
                            case 40:
                                // trimStr's result is written back into the popped operand and
                                // then copied to the result.
                                value1.strVal_ = trimStr(value1.strVal_, 'B');
                                break;
                            case 41:
                                value1.strVal_ = trimStr(value1.strVal_, 'L');
                                break;
                            case 42:
                                value1.strVal_ = trimStr(value1.strVal_, 'R');
                                break;
                        }
                        resVal.strVal_ = value1.strVal_;
                    }
                    break;
                // Number to text. value2 is the picture, cut to 99 characters and stripped of
                // trailing spaces by set_a_pic, and built with the task's component index.
                case 43:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'U';
                    if (value2.strVal_ == null || value1.mgNumVal_ == null)
                    {
                        setNull(resVal, 'U');
                    }
                    else
                    {
                        tmpPic = new PIC(set_a_pic(value2.strVal_), 'N', clientManager, expTask_.getCompIdx());
                        resVal.strVal_ = value1.mgNumVal_.to_a(tmpPic);
                    }
                    break;
                // Text to number. value1 is parsed with a picture built from value2 in the same
                // way as the previous case.
                case 44:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'N';
                    if (value2.strVal_ == null || value1.strVal_ == null)
                    {
                        setNull(resVal, 'N');
                    }
                    else
                    {
                        tmpPic = new PIC(set_a_pic(value2.strVal_), 'N', clientManager, expTask_.getCompIdx());
                        resVal.mgNumVal_ = new NUM_TYPE(value1.strVal_, tmpPic, clientManager, expTask_.getCompIdx());
                    }
                    break;
                // Inline non-Unicode string literal: a 2-byte length, then that many single bytes.
                case 12:
                    resVal.Attr_ = 'A';
                    tmpVal = (expStrTracker.get2ByteNumber());
                    resVal.strVal_ = expStrTracker.getString(tmpVal, true, false);
                    break;
                // Inline numeric literal: a 2-byte length, then that many NUM_TYPE bytes.
                case 10:
                    resVal.Attr_ = 'N';
                    tmpVal = (expStrTracker.get2ByteNumber());
                    resVal.mgNumVal_ = expStrTracker.getMagicNumber(tmpVal, true);
                    break;
                // Two inline numbers. Only the first becomes the value; the second is read just to
                // move past it, matching skipOperator.
                case 9:
                case 11:
                    resVal.Attr_ = 'N';
                    tmpVal = (expStrTracker.get2ByteNumber());
                    resVal.mgNumVal_ = expStrTracker.getMagicNumber(tmpVal, true);
                    tmpVal = (expStrTracker.get2ByteNumber());
                    expStrTracker.getMagicNumber(tmpVal, true);
                    break;
                case 45:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_stat(resVal, value1, value2);
                    break;
                // No arguments; eval_op_prog fills the result.
                case 66:
                    eval_op_prog(resVal);
                    break;
                case 46:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_level(resVal, value1);
                    break;
                case 512:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_mainlevel(resVal, value1);
                    break;
                case 511:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_IsFirstRecordCycle(resVal, value1);
                    break;
                // No arguments. The current date here, time in case 62 and mtime in case 449 come
                // from date_magic, time_magic and mtime_magic as plain numbers.
                case 61:
                    resVal.mgNumVal_ = new NUM_TYPE(clientManager);
                    resVal.mgNumVal_.NUM_4_LONG(clientManager.getDisplayConvertor().date_magic());
                    resVal.Attr_ = 'N';
                    break;
                // Cases 48 and 49 both read a field by 1-based item number. Case 48 passes
                // is_previous, so the owning task reads with setEvalOldValues(true).
                case 48:
                    value1 = (ExpVal)valStack.Pop();
                    exp_get_var(resVal, value1, true);
                    break;
                case 49:
                    value1 = (ExpVal)valStack.Pop();
                    exp_get_var(resVal, value1, false);
                    break;
                case 50:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_varmod(resVal, value1);
                    break;
                case 51:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_varinp(resVal, value1);
                    break;
                case 52:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_varname(resVal, value1);
                    break;
                case 53:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_viewmod(resVal, value1);
                    break;
                case 62:
                    resVal.mgNumVal_ = new NUM_TYPE(clientManager);
                    resVal.mgNumVal_.NUM_4_LONG(clientManager.getDisplayConvertor().time_magic());
                    resVal.Attr_ = 'N';
                    break;
                case 449:
                    resVal.mgNumVal_ = new NUM_TYPE(clientManager);
                    resVal.mgNumVal_.NUM_4_LONG(clientManager.getDisplayConvertor().mtime_magic());
                    resVal.Attr_ = 'N';
                    break;
                case 68:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = new NUM_TYPE(clientManager);
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_pwr(value1.mgNumVal_, value2.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 69:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_log(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 70:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_exp(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 71:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_abs(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 72:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_sin(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 73:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_cos(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 74:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_tan(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 75:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_asin(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 76:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_acos(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 77:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_atan(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                case 78:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.mgNumVal_ = NUM_TYPE.eval_op_rand(value1.mgNumVal_);
                    resVal.isNull_ = (resVal.mgNumVal_ == null);
                    resVal.Attr_ = 'N';
                    break;
                // Minimum (79) or maximum (80) of a variable list. The count is on top. The last
                // argument is popped first and seeds the result; each remaining argument then
                // replaces it when smaller (79) or larger (80).
                case 79:
                case 80:
                    parmNum = (int)(valStack.Pop());
                    val_cpy((ExpVal)(valStack.Pop()), resVal);
                    j = 1;
                    try
                    {
                        for (j = 1; j < parmNum; ++j)
                        {
                            value1 = (ExpVal)(valStack.Pop());
                            if (opCode == 79)
                            {
                                if (val_cmp_any(value1, resVal, true, clientManager) < 0)
                                {
                                    val_cpy(value1, resVal);
                                }
                            }
                            else
                            {
                                if (val_cmp_any(value1, resVal, true, clientManager) > 0)
                                {
                                    val_cpy(value1, resVal);
                                }
                            }
                        } // for
                    }
                    catch (NullValueException e)
                    {
                        // After a null comparison at index j, parmNum - j - 1 arguments are still
                        // on the stack, and popping them keeps the stack balanced. With 4
                        // arguments and a failure at j = 2, one more pop follows.
                        for (j += 1; j < parmNum; ++j)
                        {
                            valStack.Pop();
                        } // for
                        // The result becomes null with the attribute carried by the exception.
                        resVal.isNull_ = true;
                        resVal.Attr_ = e.getAttr();
                    }
                    break;
                // Range test: true when value2 <= value1 <= value3 (see eval_op_range).
                case 81:
                    value3 = (ExpVal)(valStack.Pop());
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_range(value1, value2, value3, resVal);
                    break;
                // Replace (82) or insert (83), taking text, second text, position and count. Byte
                // mode uses repB or insB and returns 'A'. Otherwise the character helpers handle
                // nulls and clamping.
                case 82:
                case 83:
                    value4 = (ExpVal)(valStack.Pop());
                    value3 = (ExpVal)(valStack.Pop());
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    if (special_ansi || (value1.Attr_ != 'U' && value2.Attr_ != 'U'))
                    {
                        if (opCode == 82)
                        {
                            resVal.Attr_ = 'A';
                            resVal.strVal_ = utilStrByteMode_.repB(value1.strVal_, value2.strVal_, value3.mgNumVal_.NUM_2_LONG(), value4.mgNumVal_.NUM_2_LONG());
                        }
                        else//insert
                        {
                            resVal.Attr_ = 'A';
                            resVal.strVal_ = utilStrByteMode_.insB(value1.strVal_, value2.strVal_, value3.mgNumVal_.NUM_2_LONG(), value4.mgNumVal_.NUM_2_LONG());
                        }
                    }
                    else
                    {
                        if (opCode == 82)
                        {
                            eval_op_rep_1(resVal, value1, value2, value3, value4, true);
                        }
                        else//insert
                            eval_op_ins(resVal, value1, value2, value3, value4);
                    }
                    break;
                // Delete, taking text, position and count. Byte mode uses delB; character mode
                // uses eval_op_del.
                case 84:
                    value3 = (ExpVal)(valStack.Pop());
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    if (special_ansi || value1.Attr_ != 'U')
                    {
                        resVal.Attr_ = 'A';
                        resVal.strVal_ = utilStrByteMode_.delB(value1.strVal_, value2.mgNumVal_.NUM_2_LONG(), value3.mgNumVal_.NUM_2_LONG());
                    }
                    else
                    {
                        eval_op_del(resVal, value1, value2, value3);
                    }
                    break;
                case 85:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_flip(resVal, value1);
                    break;
                case 86:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_upper(resVal, value1);
                    break;
                case 87:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_lower(resVal, value1);
                    break;
                case 88:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_crc(resVal, value1, value2);
                    break;
                case 89:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_chkdgt(resVal, value1, value2);
                    break;
                case 90:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_soundx(resVal, value1);
                    break;
                case 91:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_hstr(resVal, value1);
                    break;
                case 92:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_hval(resVal, value1);
                    break;
                case 93:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_chr(resVal, value1);
                    break;
                case 94:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_asc(resVal, value1);
                    break;
                case 103:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_mstr(resVal, value1, value2);
                    break;
                case 104:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_mval(resVal, value1);
                    break;
                case 105:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_dstr(resVal, value1, value2, clientManager.getDisplayConvertor());
                    break;
                case 106:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_dval(resVal, value1, value2, clientManager.getDisplayConvertor());
                    break;
                case 107:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_tstr(resVal, value1, value2, clientManager.getDisplayConvertor(), false);
                    break;
                case 451:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_tstr(resVal, value1, value2, clientManager.getDisplayConvertor(), true);
                    break;
                case 108:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_tval(resVal, value1, value2, clientManager.getDisplayConvertor(), false);
                    break;
                case 450:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_tval(resVal, value1, value2, clientManager.getDisplayConvertor(), true);
                    break;
                case 109:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_day(resVal, value1);
                    break;
                case 110:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_month(resVal, value1);
                    break;
                case 111:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_year(resVal, value1);
                    break;
                case 112:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_dow(resVal, value1);
                    break;
                // cdow and cmonth take the number directly rather than the ExpVal.
                case 113:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_cdow(resVal, value1.mgNumVal_, clientManager.getDisplayConvertor());
                    break;
                case 114:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_cmonth(resVal, value1.mgNumVal_, clientManager.getDisplayConvertor());
                    break;
                case 115:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_ndow(resVal, value1, clientManager.getDisplayConvertor());
                    break;
                case 116:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_nmonth(resVal, value1, clientManager.getDisplayConvertor());
                    break;
                case 117:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_second(resVal, value1);
                    break;
                case 118:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_minute(resVal, value1);
                    break;
                case 119:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_hour(resVal, value1);
                    break;
                case 120:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_delay(value1);
                    resVal.Attr_ = 'B';
                    resVal.boolVal_ = true;
                    break;
                case 121:
                    eval_op_idle(resVal);
                    break;
                // Flow-mode test on the task. A null mode string gives a null boolean; otherwise
                // checkFlowMode decides.
                case 137:
                    value1 = (ExpVal)(valStack.Pop());
                    if (value1.strVal_ == null)
                    {
                        setNull(resVal, 'B');
                    }
                    else
                    {
                        resVal.Attr_ = 'B';
                        resVal.boolVal_ = expTask_.checkFlowMode(value1.strVal_);
                    }
                    break;
                // Date arithmetic with date, years, months and days (see eval_op_adddate).
                case 156:
                    value4 = (ExpVal)(valStack.Pop());
                    value3 = (ExpVal)(valStack.Pop());
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_adddate(resVal, value1, value2, value3, value4);
                    break;
                // Time arithmetic with time, hours, minutes and seconds (see eval_op_addtime).
                case 157:
                    value4 = (ExpVal)(valStack.Pop());
                    value3 = (ExpVal)(valStack.Pop());
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_addtime(resVal, value1, value2, value3, value4);
                    break;
                // No arguments: the environment owner string, as 'A'.
                case 158:
                    resVal.Attr_ = 'A';
                    resVal.strVal_ = clientManager.getEnvironment().getOwner();
                    break;
                case 159:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_varattr(resVal, value1);
                    break;
                case 307:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_varpic(resVal, value1, value2);
                    break;
                case 306:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_dbround(resVal, value1, value2);
                    break;
                // Null constants of a type. exp_null_val_get picks the type from the opcode, or
                // from expectedType for 173.
                case 173:
                case 174:
                case 175:
                case 176:
                case 177:
                case 178:
                case 491:
                    exp_null_val_get(expectedType, opCode, resVal);
                    break;
                // Null test. True when the operand is null now, or was null before the 'U'
                // null-arithmetic override in getExpBasicValue.
                case 179:
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.boolVal_ = value1.isNull_;
                    if (!value1.isNull_)
                    {
                        if (value1.originalNull_)
                        {
                            resVal.boolVal_ = value1.originalNull_;
                        }
                    }
                    resVal.Attr_ = 'B';
                    // The operand's null flag would otherwise make the whole expression null. The
                    // stack is searched from the top for any other null value; if none is found
                    // the flag is cleared, so the test itself yields a real boolean.
                    if (expStrTracker.isNull())
                    {
                        System.Collections.ArrayList opsToPush = new System.Collections.ArrayList();
                        bool foundNull = false;
                        while (valStack.Count > 0 && !foundNull)
                        {
                            opsToPush.Add(valStack.Pop());
                            if (((ExpVal)opsToPush[opsToPush.Count - 1]).isNull_)
                            {
                                foundNull = true;
                            }
                        }
                        // Puts the popped values back in their original order.
                        for (k = opsToPush.Count - 1; k >= 0; k--)
                        {
                            valStack.Push(opsToPush[k]);
                        }
                        if (!foundNull)
                            expStrTracker.resetNullResult();
                    }
                    break;
                case 160:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_bom(resVal, value1);
                    break;
                case 161:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_boy(resVal, value1);
                    break;
                case 162:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_eom(resVal, value1);
                    break;
                case 163:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_eoy(resVal, value1);
                    break;
                case 168:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_varset(resVal, value2, value1);
                    break;
                // Last-click properties 0 to 3, read from the client manager.
                case 189:
                case 190:
                case 191:
                case 192:
                    eval_op_lastclick(resVal, opCode);
                    break;
                case 200:
                    eval_op_ctrl_name(resVal);
                    break;
                case 201:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_win_box(resVal, value1, value2);
                    break;
                // Depth of the events manager's current task, or of expTask_ when there is none,
                // minus one.
                case 180:
                    Task currTask = clientManager.getEventsManager().getCurrTask();
                    if (currTask == null)
                    {
                        currTask = expTask_;
                    }
                    tmpVal = currTask.getTaskDepth(false) - 1;
                    constructMagicNum(resVal, tmpVal);
                    break;
                // Window state. Pending JavaScript runs first, then the MDI frame is minimized
                // (193), maximized (194) or restored (195). The result is always true.
                case 193:
                case 194:
                case 195:
                    guiManager.execJSqueue();
                    if (opCode == 193)
                    {
                        guiManager.main_set_mdi_size((int)MG_STATE.MINIMIZED);
                    }
                    else if (opCode == 194)
                    {
                        guiManager.main_set_mdi_size((int)MG_STATE.MAXIMIZED);
                    }
                    else
                    {
                        guiManager.main_set_mdi_size((int)MG_STATE.NORMAL);
                    }
                    resVal.Attr_ = 'B';
                    resVal.boolVal_ = true;
                    break;
                // Pops its two arguments and yields an empty 'A' string.
                case 196:
                    valStack.Pop();
                    valStack.Pop();
                    resVal.Attr_ = 'A';
                    resVal.strVal_ = "";
                    break;
                case 235:
                    value1 = (ExpVal)valStack.Pop();
                    exp_is_default(resVal, value1);
                    break;
                // Token extraction (see eval_op_strtok).
                case 237:
                    value3 = (ExpVal)valStack.Pop();
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_strtok(resVal, value1, value2, value3);
                    break;
                case 309:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_strTokenCnt(value1, value2, resVal);
                    break;
                case 448:
                    value3 = (ExpVal)valStack.Pop();
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_strTokenIdx(value1, value2, value3, resVal);
                    break;
                // Focused-control data, with value2 as the generation. The result starts at 0 and
                // stays 0 when no task is found. Otherwise win_ctrl_get_focused_data receives the
                // opcode and value1's string, and its integer becomes the result.
                case 244:
                case 245:
                case 248:
                case 249:
                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    if (value2.mgNumVal_ == null)
                    {
                        setNull(resVal, 'N');
                        break;
                    }
                    tmpVal = value2.mgNumVal_.NUM_2_LONG();
                    constructMagicNum(resVal, 0);
                    Task task = getTaskGeneration_(tmpVal);
                    if (task == null)
                    {
                        break;
                    }
                    tmpVal = guiManager.win_ctrl_get_focused_data(task, opCode, value1.strVal_);
                    resVal.mgNumVal_.NUM_4_LONG(tmpVal);
                    break;
                case 261:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_setcrsr(resVal, value1);
                    break;
                // Last parked control name for a generation. A generation at or beyond the task
                // depth, other than TRIGGER_TASK, gives ''. For TRIGGER_TASK the name is read from
                // expTask_ at index 0 when a task is found.
                case 264:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'A';
                    resVal.strVal_ = "";
                    tmpVal = value1.mgNumVal_.NUM_2_LONG();
                    if (tmpVal >= expTask_.getTaskDepth(false) && tmpVal != TRIGGER_TASK)
                    {
                        break;
                    }
                    String parked = null;
                    if (tmpVal != TRIGGER_TASK)
                    {
                        parked = expTask_.getLastParkedCtrlName(tmpVal);
                    }
                    else
                    {
                        Task parkTask = getTaskGeneration_(tmpVal);
                        if (parkTask != null)
                        {
                            // for the context task
                            parked = expTask_.getLastParkedCtrlName(0);
                        }
                    }
                    // A null or empty name leaves the preset ''.
                    if ((parked != null) && (parked.Length > 0))
                    {
                        resVal.strVal_ = parked;
                    }
                    break;
                // Wraps the argument in '%' characters; through string concatenation, a null
                // string becomes '%%'.
                case 267:
                    value1 = (ExpVal)valStack.Pop();
                    resVal.Attr_ = 'A';
                    resVal.strVal_ = "%" + value1.strVal_ + "%";
                    break;
                case 272:
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_curr_row(resVal, value1);
                    break;
                // Multi-way selection. Parameters are the selector, then match/result pairs,
                // optionally ending with a default. With six parameters (s, a, ra, b, rb, d), j
                // visits 1 and 3. A match copies the paired result, and a miss at j = 3 = parmNum
                // - 3 copies d. With an odd count and no match, the result stays a copy of the
                // selector.
                case 273:
                    parmNum = (int)(valStack.Pop());
                    parmVals = new ExpVal[parmNum];
                    for (j = 0; j < parmNum; ++j)
                    {
                        // Popping fills the array from the end, so parmVals keeps source order.
                        parmVals[parmNum - 1 - j] = (ExpVal)(valStack.Pop());
                    }
                    val_cpy(parmVals[0], resVal);
                    bool found = false;
                    for (j = 1; j < parmNum; j += 2)
                    {

                        value1 = parmVals[j];
                        try
                        {
                            // A null on one side counts as no match.
                            found = (val_cmp_any(value1, resVal, true, clientManager) == 0);
                        }
                        catch (NullValueException)
                        {
                            found = false;
                        }
                        if (found)
                        {
                            val_cpy(parmVals[j + 1], resVal);
                            break;
                        }
                        if (j == parmNum - 3)
                        {
                            val_cpy(parmVals[j + 2], resVal);
                            break;
                        }
                    }
                    // The comparisons may have raised the null flag. It is cleared so that only
                    // the copied value decides.
                    expStrTracker.resetNullResult();
                    break;
                // JavaScript calls with a variable list. val_call_js_obj treats the first argument
                // as the function or object name.
                case 283:
                case 284:
                    parmNum = (int)(valStack.Pop());
                    parmVals = new ExpVal[parmNum];
                    for (j = 0; j < parmNum; ++j)
                    {
                        parmVals[parmNum - 1 - j] = (ExpVal)(valStack.Pop());
                    }
                    val_call_js_obj(parmVals, resVal, opCode);
                    break;
                case 290:
                    eval_op_this(resVal);
                    break;
                case 275:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_like(value1, value2, resVal);
                    break;
                case 304:
                    eval_op_editget(resVal);
                    break;
                case 305:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_editset(value1, resVal);
                    break;
                // Field value looked up by name rather than by number.
                case 310:
                    value1 = (ExpVal)(valStack.Pop());
                    exp_get_var(value1, resVal);
                    break;
                // Index of a field looked up by name.
                case 311:
                    value1 = (ExpVal)(valStack.Pop());
                    exp_get_indx(value1, resVal);
                    break;
                case 312:
                    eval_op_hand_ctrl_name(resVal);
                    break;
                // The following opcodes need expressionLocalJpn; without it the result is a null
                // 'A' value.
                case 343:
                    if (expressionLocalJpn == null)
                    {
                        setNull(resVal, 'A');
                        break;
                    }
                    value1 = (ExpVal)(valStack.Pop());
                    expressionLocalJpn.eval_op_jcdow(resVal, value1.mgNumVal_,
                        clientManager.getDisplayConvertor());
                    break;
                case 344:
                    if (expressionLocalJpn == null)
                    {
                        setNull(resVal, 'A');
                        break;
                    }
                    value1 = (ExpVal)(valStack.Pop());
                    expressionLocalJpn.eval_op_jmonth(resVal, value1,
                        clientManager.getDisplayConvertor());
                    break;
                case 345:
                    if (expressionLocalJpn == null)
                    {
                        setNull(resVal, 'A');
                        break;
                    }
                    value1 = (ExpVal)(valStack.Pop());
                    expressionLocalJpn.eval_op_jndow(resVal, value1,
                        clientManager.getDisplayConvertor());
                    break;
                case 346:
                    if (expressionLocalJpn == null)
                    {
                        setNull(resVal, 'A');
                        break;
                    }
                    value1 = (ExpVal)(valStack.Pop());
                    expressionLocalJpn.eval_op_jyear(resVal, value1);
                    break;
                case 347:
                    if (expressionLocalJpn == null)
                    {
                        setNull(resVal, 'A');
                        break;
                    }
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    expressionLocalJpn.eval_op_jgengo(resVal, value1.mgNumVal_,
                        value2.mgNumVal_, clientManager.getDisplayConvertor());
                    break;
                // Without expressionLocalJpn, the input text is returned unchanged as 'A'. With
                // it, a null input gives null and a null helper result gives ''. Cases 351 to 354
                // follow the same pattern, with 352 and 354 taking a numeric mode argument.
                case 350:
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'A';
                    if (expressionLocalJpn == null)
                    {
                        resVal.strVal_ = value1.strVal_;
                        break;
                    }
                    if (value1.strVal_ == null)
                    {
                        setNull(resVal, 'A');
                    }
                    else
                    {
                        resVal.strVal_ = expressionLocalJpn.eval_op_han(value1.strVal_);
                        if (resVal.strVal_ == null)
                        {
                            resVal.strVal_ = "";
                        }
                    }
                    break;
                case 351:
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'A';
                    if (expressionLocalJpn == null)
                    {
                        resVal.strVal_ = value1.strVal_;
                        break;
                    }
                    if (value1.strVal_ == null)
                    {
                        setNull(resVal, 'A');
                    }
                    else
                    {
                        resVal.strVal_ = expressionLocalJpn.eval_op_zens(value1.strVal_, 0);
                        if (resVal.strVal_ == null)
                        {
                            resVal.strVal_ = "";
                        }
                    }
                    break;
                case 352:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'A';
                    if (expressionLocalJpn == null)
                    {
                        resVal.strVal_ = value1.strVal_;
                        break;
                    }
                    if (value2.mgNumVal_ == null || value1.strVal_ == null)
                    {
                        setNull(resVal, 'A');
                    }
                    else
                    {
                        resVal.strVal_ = expressionLocalJpn.eval_op_zens(value1.strVal_,
                            (value2.mgNumVal_.NUM_2_LONG()));
                        if (resVal.strVal_ == null)
                        {
                            resVal.strVal_ = "";
                        }
                    }
                    break;
                case 354:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'A';
                    if (expressionLocalJpn == null)
                    {
                        resVal.strVal_ = value1.strVal_;
                        break;
                    }
                    if (value2.mgNumVal_ == null || value1.strVal_ == null)
                    {
                        setNull(resVal, 'A');
                    }
                    else
                    {
                        resVal.strVal_ = expressionLocalJpn.eval_op_zkana(value1.strVal_,
                            (value2.mgNumVal_.NUM_2_LONG()));
                        if (resVal.strVal_ == null)
                        {
                            resVal.strVal_ = "";
                        }
                    }
                    break;
                // Three arguments: control name, row and generation. eval_op_gotoCtrl reports
                // whether the move succeeded.
                case 368:
                    value4 = (ExpVal)valStack.Pop();
                    value3 = (ExpVal)valStack.Pop();
                    value2 = (ExpVal)valStack.Pop();
                    eval_op_gotoCtrl(value2, value3, value4, resVal);
                    break;
                // URL and frame. The result is true whether or not a window was opened.
                case 376:

                    value2 = (ExpVal)valStack.Pop();
                    value1 = (ExpVal)valStack.Pop();
                    eval_op_callUrl(value1.strVal_, value2.strVal_);
                    resVal.setAttr('B');
                    resVal.boolVal_ = true;
                    break;
                // Builds a server URL from the list (see params2ReqArgs) and opens it in the frame
                // given as the third argument.
                case 377:

                    parmNum = (int)(valStack.Pop());
                    parmVals = new ExpVal[parmNum];
                    for (j = 0; j < parmNum; ++j)
                    {
                        parmVals[parmNum - 1 - j] = (ExpVal)(valStack.Pop());
                    }
                    eval_op_callUrlProg(parmVals);
                    resVal.setAttr('B');
                    resVal.boolVal_ = true;
                    break;
                // The task's loop counter as a number.
                case 401:

                    constructMagicNum(resVal, expTask_.getLoopCounter());
                    break;
                case 420:

                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_vecCellAttr(value1, resVal);
                    break;
                case 417:

                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_vecGet(value1, value2, resVal);
                    break;
                case 418:

                    value3 = (ExpVal)(valStack.Pop());
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_vecSet(value1, value2, value3, resVal);
                    // A null cell value must not make the set operation's boolean result null, so
                    // the flag is cleared.
                    if (expStrTracker.isNull())
                        expStrTracker.resetNullResult();
                    break;
                case 419:

                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_vecSize(value1, resVal);
                    // Size of a vector: -1 for an invalid vector, never null, and the flag is
                    // cleared.
                    expStrTracker.resetNullResult();
                    break;
                // Membership. True when the first argument equals any later one; a null comparison
                // makes the whole result null.
                case 462:

                    parmNum = (int)(valStack.Pop());
                    resVal.setAttr('B');
                    resVal.boolVal_ = false;
                    parmVals = new ExpVal[parmNum];
                    for (j = 0; j < parmNum; ++j)
                    {
                        parmVals[parmNum - 1 - j] = (ExpVal)(valStack.Pop());
                    }
                    try
                    {
                        for (j = 1; j < parmNum; ++j)
                        {
                            if (val_cmp_any(parmVals[0], parmVals[j], true, clientManager) == 0)
                            {
                                resVal.boolVal_ = true;
                                break;
                            }
                        }
                    }
                    catch (NullValueException)
                    {
                        setNull(resVal, 'B');
                    }
                    break;
                case 472:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_markText(value1, value2, resVal);
                    break;
                case 473:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_markedTextSet(value1, resVal);
                    break;
                case 474:
                    eval_op_markedTextGet(resVal);
                    break;
                case 475:
                    eval_op_caretPosGet(resVal);
                    break;
                case 495:
                    resVal.Attr_ = 'N';
                    tmpVal = (expStrTracker.get2ByteNumber());
                    resVal.mgNumVal_ = expStrTracker.getMagicNumber(tmpVal, true);
                    break;
                // User-defined function call. The count includes the function name, which was
                // pushed first and so sits below the arguments. A count of 0 or less leaves an
                // empty ExpVal as the result.
                case 496:
                    parmNum = (int)(valStack.Pop());
                    if (parmNum <= 0)
                    {
                        break;
                    }
                    else
                    {
                        parmNum = parmNum - 1;
                    }
                    parmVals = new ExpVal[parmNum];
                    for (j = 0; j < parmNum; ++j)
                    {
                        parmVals[parmNum - 1 - j] = (ExpVal)(valStack.Pop());
                    }
                    String funcName = ((ExpVal)(valStack.Pop())).strVal_;
                    // resVal is replaced outright: the function's value, or a null value of
                    // expectedType, is what gets pushed.
                    eval_op_ExecUserDefinedFunc(funcName, parmVals, out resVal, expectedType);
                    break;
                // Character from a code point. Codes 0 to 65535 give a one-character 'U' string;
                // anything else, or a null argument, gives null.
                case 505:
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'U';
                    resVal.isNull_ = false;
                    if (!value1.isNull_)
                    {
                        int chrVal = value1.mgNumVal_.NUM_2_LONG();
                        if (chrVal >= 0 && chrVal < System.Math.Pow(2, 16))
                        {
                            resVal.strVal_ = ((char)chrVal).ToString();
                        }
                        else
                        {
                            resVal.isNull_ = true;
                        }
                    }
                    else
                    {
                        resVal.isNull_ = true;
                    }
                    break;
                // Code of the first character, so 'A' gives 65. An empty string or a null value
                // gives null.
                case 506:
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'N';
                    resVal.isNull_ = false;
                    if ((!value1.isNull_) && (value1.strVal_.Length > 0))
                    {
                        resVal.mgNumVal_ = new NUM_TYPE(clientManager);
                        resVal.mgNumVal_.NUM_4_LONG((int)(value1.strVal_[0]));
                    }
                    else
                    {
                        resVal.isNull_ = true;
                    }
                    break;
                // Both cases discard their two arguments and always give null, as 'U' (507) or 'A'
                // (508).
                case 507:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'U';
                    resVal.isNull_ = true;
                    break;
                case 508:
                    value2 = (ExpVal)(valStack.Pop());
                    value1 = (ExpVal)(valStack.Pop());
                    resVal.Attr_ = 'A';
                    resVal.isNull_ = true;
                    break;
                // Clipboard add with a variable list of value/format pairs; always true.
                case 338:
                    parmNum = (int)(valStack.Pop());
                    resVal.setAttr('B');
                    resVal.boolVal_ = false;
                    parmVals = new ExpVal[parmNum];
                    for (j = 0; j < parmNum; ++j)
                    {
                        parmVals[parmNum - 1 - j] = (ExpVal)(valStack.Pop());
                    }
                    resVal.boolVal_ = eval_op_clipAdd(parmVals);
                    break;
                // Clipboard read. Empty or missing text reads as a null 'U' value.
                case 340:
                    resVal.Attr_ = 'U';
                    resVal.strVal_ = guiManager.clipboardRead();
                    if ((resVal.strVal_ == null) || (resVal.strVal_.Length == 0))
                    {
                        resVal.isNull_ = true;
                    }
                    break;
                // Clipboard write; the GUI manager's result is the boolean.
                case 339:
                    resVal.Attr_ = 'B';
                    resVal.isNull_ = false;
                    resVal.boolVal_ = guiManager.clipboardWrite();
                    break;
                // String build from a template and a variable list of arguments (see
                // eval_op_StrBuild).
                case 549:
                    parmNum = (int)(valStack.Pop());
                    parmVals = new ExpVal[parmNum];
                    for (j = 0; j < parmNum; ++j)
                    {
                        parmVals[parmNum - 1 - j] = (ExpVal)(valStack.Pop());
                    }
                    eval_op_StrBuild(parmVals, parmNum, resVal);
                    break;
                case 543:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_publicName(resVal, value1);
                    break;
                case 544:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_taskId(resVal, value1);
                    break;
                case 539:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_dbviewsize(resVal, value1);
                    break;
                case 540:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_dbviewrowidx(resVal, value1);
                    break;
                case 612:
                    value1 = (ExpVal)(valStack.Pop());
                    eval_op_taskType(resVal, value1);
                    break;
                // Unknown opcodes push nothing.
                default:
                    return;
            }
            // Conditional opcodes skip this step; their value comes from the branch that
            // execExpression evaluates next.
            if (skipEval)
            {
                convertExpVal(resVal, expectedType);
                valStack.Push(resVal);
                // setNullResult only has an effect when null arithmetic is enabled for the
                // tracker.
                if (resVal.isNull_)
                {
                    expStrTracker.setNullResult();
                }
            }
        }


        /// <summary>
        /// Evaluates one complete subexpression starting at the tracker's position and leaves its
        /// value on the stack; for conditionals, the chosen branch leaves it. getOpCode also skips
        /// the 4-byte function pointer that follows each opcode.
        /// </summary>
        private void execExpression(ExpStrTracker expStrTracker, Stack valStack, char expectedType)
        {
            ExpressionDict.ExpDesc expDesc;
            ExpVal value1;
            int i, j;
            int opCode = 0;
            // keeps addtional operation for handling IF/AND/OR statements.
            System.Collections.ArrayList dynamicOpers = new System.Collections.ArrayList();

            opCode = expStrTracker.getOpCode();

            // Literals and field references are read, converted to the expected type, pushed, and
            // flagged if null.
            if (isBasicItem(opCode))
            {
                value1 = getExpBasicValue(expStrTracker, opCode);
                convertExpVal(value1, expectedType);
                valStack.Push(value1);
                if (value1.isNull_)
                {
                    expStrTracker.setNullResult();
                }
                return;
            }

            // For operators, the first ArgEvalCount_ arguments are evaluated here in order, each
            // with its own expected type taken from ArgAttr_.
            expDesc = ExpressionDict.expDesc[opCode];
            bool currNull = false;
            /* basic arguments, each of them will calculated by order unless
            * it is not specified in the operation description */
            if (expDesc.ArgEvalCount_ > 0)
            {
                for (i = 0; i < expDesc.ArgEvalCount_; ++i)
                {
                    // Clearing before each argument lets isNull() below reflect that argument
                    // alone, while currNull records whether any argument was null.
                    expStrTracker.resetNullResult();
                    execExpression(expStrTracker, valStack, expDesc.ArgAttr_[i]);
                    if (expStrTracker.isNull())
                        currNull = true;
                }
            }
            // The last reset may have hidden an earlier null argument, so the flag is raised again
            // before the operator runs.
            if (currNull)
                expStrTracker.setNullResult();
            execOperation(opCode, expStrTracker, valStack, dynamicOpers, expectedType);

            //Handle Dynamic operations.
            int tmpCount = dynamicOpers.Count;
            // Dynamic operations are taken from the front, in the order the operator added them.
            // 172 skips argCount_ subexpressions with skipOperator; 171 evaluates the next one
            // with this call's expected type.
            if (tmpCount > 0)
            {
                for (i = 0; i < tmpCount; ++i)
                {
                    DynamicOperation dynamicOper = (DynamicOperation)dynamicOpers[0];
                    dynamicOpers.RemoveAt(0);
                    switch (dynamicOper.opCode_)
                    {
                        case 172:
                            for (j = 0; j < dynamicOper.argCount_; ++j)
                            {
                                expStrTracker.skipOperator();
                            }
                            break;
                        case 171:
                            execExpression(expStrTracker, valStack, expectedType);
                            break;
                    }
                }
            }
            dynamicOpers = null;
        } //execExpression

        /// <summary>
        /// Three-way comparison used by the relational, min/max, selection and membership
        /// operators. Two nulls compare as 0. Exactly one null throws NullValueException carrying
        /// val1's attribute, which callers catch. Blob values are first converted to 'U' in place,
        /// which strips their prefix. Different families that are not both 'A'/'U' return 1, so
        /// equality tests see them as different.
        /// </summary>
        protected internal static int val_cmp_any(ExpVal val1, ExpVal val2, bool full, ClientManager clientManager_)
        {
            int retval = 0;
            char attr1 = val1.Attr_;
            char attr2 = val2.Attr_;

            if (val1.isNull_ && val2.isNull_)
            {
                return 0;
            }
            if (val1.isNull_ || val2.isNull_)
            {
                throw new NullValueException(attr1);
            }

            if (isTypeBlob(attr1))
            {
                convertExpVal(val1, 'U');
            }
            if (isTypeBlob(attr2))
            {
                convertExpVal(val2, 'U');
            }
            attr1 = val1.Attr_;
            attr2 = val2.Attr_;

            if (attr1 != attr2)
            {
                // 'D', 'N' and 'T' are compared with one another as numbers.
                if (!isTypeNumeric(attr1) || !isTypeNumeric(attr2))
                {
                    if (!StorageFldAlphaOrUnicode(attr1, attr2))
                    {
                        return 1;
                    }
                }
            }

            string str1, str2;
            switch (attr1)
            {
                case 'A':
                case 'O':
                case 'U':
                case 'V':
                    if (val1.strVal_ == null && val2.strVal_ == null)
                    {
                        return 0;
                    }
                    if (val1.strVal_ == null || val2.strVal_ == null)
                    {
                        throw new NullValueException(attr1);
                    }
                    // Trailing spaces are ignored, so 'AB  ' and 'AB' compare equal.
                    // string.CompareTo is culture-sensitive.
                    str1 = XMLparser.rtrim(val1.strVal_);
                    str2 = XMLparser.rtrim(val2.strVal_);
                    retval = str1.CompareTo(str2);
                    break;
                case 'D':
                case 'N':
                case 'T':
                    if (val1.mgNumVal_ == null && val2.mgNumVal_ == null)
                    {
                        return 0;
                    }
                    if (val1.mgNumVal_ == null || val2.mgNumVal_ == null)
                    {
                        throw new NullValueException(attr1);
                    }
                    retval = NUM_TYPE.num_cmp(val1.mgNumVal_, val2.mgNumVal_);
                    break;
                case 'B':
                    // true against false gives 1; false against true gives -1.
                    retval = (val1.boolVal_ ? 1 : 0) - (val2.boolVal_ ? 1 : 0);
                    break;
                // Any other attribute compares as equal.
                default:
                    break;
            }
            return retval;
        }

        //Public access methods

        public static ExpVal eval(sbyte[] exp, char expectedType, Task task)
        {
            // Returns null for a null or empty byte array. A new evaluator is made for each call,
            // and the tracker enables null arithmetic only when the task's getNullArithmetic() is
            // 'N'. The value left on the stack is the result; a raised null flag marks it null
            // even when it still holds data.
            ExpressionEvaluator evaluator;
            ExpVal evalResult = null;
            Stack valStack = new Stack();

            if (exp != null && exp.Length > 0)
            {
                ClientManager clientManager = task.getClientManager();
                evaluator = new ExpressionEvaluator(clientManager);
                ExpStrTracker expStrTracker = new ExpStrTracker(exp, clientManager,
                    task.getNullArithmetic() == 'N');
                // Must be set before execExpression, because field and generation lookups read it.
                evaluator.expTask_ = task;

                evaluator.execExpression(expStrTracker, valStack, expectedType);
                evalResult = (ExpVal)valStack.Pop();

                if (expStrTracker.isNull())
                {
                    evalResult.isNull_ = true;
                }
            }
            return evalResult;
        }

        /* Expression operation methods */

        private string set_a_pic(String val)
        {
            // Picture text: at most 99 characters, then trailing spaces dropped, so 'AB  ' becomes
            // 'AB'.
            return zstring_make(val, System.Math.Min(val.Length, 99));
        }


        private string zstring_make(string s, int len)
        {
            // Prefix of s with length len, shortened to exclude trailing spaces.
            len = mem_trim(s, len);
            return s.Substring(0, len);

        }

        /// <summary>
        /// Returns l reduced past trailing spaces within the first l characters: ('AB  ', 4) gives
        /// 2, and all spaces give 0.
        /// </summary>
        private int mem_trim(String str, int l)
        {
            char lastChr;
            for (; l > 0; --l)
            {
                lastChr = str[l - 1];
                if (lastChr != ' ')
                {
                    break;
                }
            }
            return l;
        }

        /// <summary>
        /// True when val2 &lt;= val1 &lt;= val3. The second comparison runs only when the first
        /// succeeds. A one-sided null in either comparison makes the result null with the
        /// exception's attribute.
        /// </summary>
        private void eval_op_range(ExpVal val1, ExpVal val2, ExpVal val3, ExpVal resVal)
        {
            resVal.boolVal_ = false;
            resVal.Attr_ = 'B';
            try
            {
                if (val_cmp_any(val1, val2, true, clientManager) >= 0)
                {
                    ExpVal tmpVal;
                    tmpVal = val2;
                    val2 = val3;
                    if (val_cmp_any(val1, val2, true, clientManager) <= 0)
                    {
                        resVal.boolVal_ = true;
                    }
                    val2 = tmpVal;
                }
            }
            catch (NullValueException e)
            {
                setNull(resVal, e.getAttr());
            }
        }

        /// <summary>
        /// Character-mode replace: overwrites up to count characters of val1, from 1-based position
        /// pos, with val2. For ('ABCDEF', 'XY', 2, 2), the tail 'DEF' is saved, 'XY' is written at
        /// index 1 and the tail restored, giving 'AXYDEF'. Any null argument gives a null 'U'.
        /// </summary>
        private void eval_op_rep_1(ExpVal resVal, ExpVal val1, ExpVal val2, ExpVal val3, ExpVal val4, bool split_chk)
        {
            int pos, count, val2_len;
            String tail;
            if (val1.strVal_ == null || val2.strVal_ == null || val3.mgNumVal_ == null || val4.mgNumVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }

            // The result starts as a copy of val1, so an empty range returns val1 unchanged.
            val_s_cpy(val1, resVal);

            pos = val3.mgNumVal_.NUM_2_LONG();

            if (pos < 1)
            {
                /*set to 1-base*/
                pos = 1;
            }

            count = val4.mgNumVal_.NUM_2_LONG();

            // count is limited first to val2's length, then to what fits before the end of val1.
            if (count > val2.strVal_.Length)
            {
                count = val2.strVal_.Length;
            }

            if (pos + count - 1 > resVal.strVal_.Length)
            {
                count = (resVal.strVal_.Length) - pos + 1;
            }

            if (count <= 0)
            {
                return;
            }

            // Saves the text after the replaced range before that range is overwritten.
            tail = memcpy("", 0, resVal.strVal_, (pos + count - 1),
                resVal.strVal_.Length - pos - count + 1);
            resVal.strVal_ = memcpy(resVal.strVal_, pos - 1, val2.strVal_, 0, count);
            resVal.strVal_ = memcpy(resVal.strVal_, pos - 1 + count,
                tail, 0, resVal.strVal_.Length - pos - count + 1);
            val2_len = val2.strVal_.Length;
            if (count - val2_len > 0)
            {
                resVal.strVal_ = memset(resVal.strVal_, pos + val2_len - 1, ' ', count - val2_len);
            }
        }

        private void val_s_cpy(ExpVal val, ExpVal resVal)
        {
            // Copies the attribute, string and null flag only; numeric and boolean fields are left
            // as they were.
            resVal.Attr_ = val.Attr_;
            resVal.strVal_ = val.strVal_;
            resVal.isNull_ = val.isNull_;
        }


        /*
        * ~Name: memcpy
        * ~Description: copy from the StrBuilder given count to one giveen string and the rest of the src copy to its
        * end up to the sepecified size.
        * ~Parameters:
        */

        private string memcpy(string dest, int destCount, String src, int scrCount, int count)
        {
            // Returns dest's first destCount characters, then a slice of src starting at scrCount,
            // then dest from destCount + count when any of it remains. When scrCount + count is
            // below src's length the slice has length count - scrCount; otherwise it runs to src's
            // end. ('AB', 2, 'XY', 0, 2) gives 'ABXY'.
            StringBuilder destSrc = new StringBuilder(dest.Substring(0, destCount));

            if (scrCount + count < src.Length)
            {
                destSrc.Append(src.Substring(scrCount, count - scrCount));
            }
            else
            {
                destSrc.Append(src.Substring(scrCount));
            }

            int restCount = dest.Length - destCount - count;
            if (restCount > 0)
            {
                destSrc.Append(dest.Substring(destCount + count));
            }

            return destSrc.ToString();

        }

        private void memcpy(char[] dest, int destCount, char[] src, int srcCount, int count)
        {

            // Copies up to count characters, stopping at the end of either array.
            for (; count > 0 && destCount < dest.Length && srcCount < src.Length; count--)
            {

                dest[destCount++] = src[srcCount++];

            } //for
        }

        protected internal static string memset(string dest, int destCount, char in_Renamed, int counter) //Renamed from: in
        {
            // Overwrites counter characters of dest from destCount with in_Renamed and keeps the
            // rest: ('ABCDEF', 2, ' ', 2) gives 'AB  EF'. Writing past dest's end extends it.
            StringBuilder destSrc = new StringBuilder(dest.Substring(0, destCount));

            for (; counter > 0; counter--)
            {
                destSrc.Append(in_Renamed);
            }
            if (destSrc.Length < dest.Length)
                destSrc.Append(dest.Substring(destSrc.Length));
            return destSrc.ToString();
        }

        private void memset(char[] dest, int destCount, char in_Renamed, int counter)
        {

            // Fills at most counter positions, stopping at the end of the array.
            for (; counter > 0 && destCount < dest.Length; counter--)
            {
                dest[destCount++] = in_Renamed;
            } //for
        }

        /*
        * ~Name: strstr
        * ~Description: Returns a pointer to the first occurrence of str2 in
        * str1, or a NULL pointer if str2 does not occur in str1.
        */

        private String strstr(String str, String substr)
        {
            // Returns the suffix of str that starts at the first occurrence of substr, or null:
            // ('a,b', ',') gives ',b'. Callers derive positions from the suffix length.
            int substrIdx = str.IndexOf(substr);
            if (substrIdx < 0)
            {
                return null;
            }
            return str.Substring(substrIdx);
        }

        private void val_cpy(ExpVal val, ExpVal resVal)
        {
            // Copies a value by type. Numbers get a fresh NUM_TYPE, so later in-place changes to
            // the result, such as num_neg, do not reach the source. Attributes outside A, U, D, N,
            // T, B and L, including 'O' and 'V', copy no value and log an error; the attribute and
            // null flag are still copied.
            switch (val.Attr_)
            {
                case 'A':
                case 'U':
                    val_s_cpy(val, resVal);
                    break;

                case 'D':
                case 'N':
                case 'T':
                    resVal.mgNumVal_ = new NUM_TYPE(val.mgNumVal_, clientManager);
                    break;

                case 'B':
                case 'L':
                    resVal.boolVal_ = val.boolVal_;
                    break;

                default:
                    clientManager.writeErrorToLog("Expression Evaluator.val_cpy no such type of attribute : " + val.Attr_);
                    break;
            }
            resVal.Attr_ = val.Attr_;
            resVal.isNull_ = val.isNull_;
        }

        private void eval_op_ins(ExpVal resVal, ExpVal val1,
            ExpVal val2, ExpVal val3, ExpVal val4)
        {
            // Inserts the first count characters of val2 before 1-based position pos of val1. pos
            // is clamped to 0..len1 and count to 0..len(val2). ('ABCD', 'XY', 3, 2) builds 'AB',
            // then 'ABXY', then 'ABXYCD'.
            resVal.Attr_ = 'U';
            if (val1.strVal_ == null || val2.strVal_ == null || val3.mgNumVal_ == null || val4.mgNumVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }

            int len1 = val1.strVal_.Length;
            int pos = (val3.mgNumVal_.NUM_2_LONG()) - 1;

            pos = System.Math.Max(pos, 0);
            pos = System.Math.Min(pos, len1);

            int count = (val4.mgNumVal_.NUM_2_LONG());
            count = System.Math.Max(count, 0);
            count = System.Math.Min(count, val2.strVal_.Length);

            //copy from 0 with count of 0 to pos
            resVal.strVal_ = memcpy("", 0, val1.strVal_, 0, pos);

            //copy from val2
            resVal.strVal_ = memcpy(resVal.strVal_, pos, val2.strVal_, 0, count);

            //copy the reset.
            resVal.strVal_ = memcpy(resVal.strVal_, pos + count, val1.strVal_, pos, len1 - pos);
        }

        private void eval_op_del(ExpVal resVal, ExpVal val1, ExpVal val2, ExpVal val3)
        {
            // Deletes count characters at a 1-based position: ('ABCDEF', 2, 2) gives pos 1 and the
            // result 'ADEF'. A count reaching past the end is cut to the remainder, and a
            // non-positive count returns val1 unchanged.
            if (val1.strVal_ == null || val2.mgNumVal_ == null || val3.mgNumVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }
            val_s_cpy(val1, resVal);

            int pos = val2.mgNumVal_.NUM_2_LONG() - 1; /* base1 */

            if (pos < 0)
            {
                pos = 0;
            }
            if (pos > resVal.strVal_.Length)
            {
                pos = resVal.strVal_.Length;
            }

            int count = val3.mgNumVal_.NUM_2_LONG();

            if (pos + count > resVal.strVal_.Length)
            {
                count = (resVal.strVal_.Length) - pos;
            }
            if (count <= 0)
            {
                return;
            }
            // Keeps the first pos characters and appends the text that follows the deleted range.
            resVal.strVal_ = memcpy(resVal.strVal_, pos, resVal.strVal_, pos + count, resVal.strVal_.Length - pos);
        }

        private void eval_op_flip(ExpVal resVal, ExpVal val1)
        {
            // Reverses the character order; null input gives a null 'U'.
            resVal.Attr_ = 'U';

            if (val1.strVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }

            StringBuilder sb = new StringBuilder(val1.strVal_);
            char[] chars = sb.ToString().ToCharArray();
            Array.Reverse(chars);

            sb = new StringBuilder(new string(chars));
            resVal.strVal_ = sb.ToString();
        }

        private void eval_op_upper(ExpVal resVal, ExpVal val1)
        {
            resVal.Attr_ = 'U';
            if (val1.strVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }
            // Uses the current culture's uppercase rules; the result is 'U'.
            resVal.strVal_ = val1.strVal_.ToUpper();
        }

        private void eval_op_lower(ExpVal resVal, ExpVal val1)
        {
            resVal.Attr_ = 'U';
            if (val1.strVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }
            // Uses the current culture's lowercase rules; the result is 'U'.
            resVal.strVal_ = val1.strVal_.ToLower();
        }



        /// <summary>
        /// Only mode 0 computes a CRC; any other mode leaves it at 0. The 16-bit value becomes
        /// three characters: a NUL, the low byte, then the high byte, so 0x1234 gives NUL, 0x34,
        /// 0x12.
        /// </summary>
        private void eval_op_crc(ExpVal resVal, ExpVal val1, ExpVal val2)
        {
            resVal.Attr_ = 'A';
            if (val1.strVal_ == null || val2.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            int mode = (val2.mgNumVal_.NUM_2_LONG());

            ushort crc16 = 0;
            switch (mode)
            {
                case 0:
                    crc16 = (ushort)eval_crc_16(val1.strVal_);
                    break;
                default:
                    break;
            }

            char lo = (char)(crc16 % 256);
            char hi = (char)(crc16 / 256);
            resVal.strVal_ = "\0" + lo + hi;

        }


        /// <summary>
        /// Table-driven CRC over each character's low 8 bits. Each step XORs the character into the
        /// CRC's low byte and keeps the old high byte as the new value. Then, for each of the 8
        /// bits from 128 down to 1 that is set in the combined byte, it XORs in the matching
        /// crc16_coeff entry.
        /// </summary>
        private short eval_crc_16(String buf)
        {
            ushort[] crc16_coeff = {
				0xA001,
				0xF001,
				0xD801,
				0xCC01,
				0xC601,
				0xC301,
				0xC181,
				0xC0C1
			};
            short crc;
            sbyte work;
            sbyte mask;

            int pos = 0;
            int len = buf.Length;
            crc = (short)0;

            for (; len > 0; len--)
            {
                // Characters above 0xFF keep only their low byte.
                work = (sbyte)buf[pos++];
                work = (sbyte)(work ^ LO_CHAR(crc));
                crc = LO_CHAR(MK_SHRT((short)0, HI_CHAR(crc)));

                mask = (sbyte)LO_CHAR(128);
                for (int i = 0; i < 8; ++i)
                {
                    if ((sbyte)LO_CHAR((short)(work & (sbyte)LO_CHAR(mask))) != 0)
                    {
                        crc = (short)(crc ^ crc16_coeff[i]);
                    }
                    // mask is shifted as its unsigned low byte, so it runs 128, 64, ..., 1 even
                    // though it is an sbyte.
                    mask = (sbyte)(LO_CHAR(mask) >> 1);
                } // for
            } // for
            return (crc);

        }

        private short LO_CHAR(short n)
        {
            // Low 8 bits of n.
            return (short)(n & 255);
        }

        private short HI_CHAR(short n)
        {
            // Bits 8 to 15 of n, moved to the low byte.
            return (short)((n & 0xff00) >> 8);
        }

        /// <summary>
        /// Combines two bytes as c1 * 256 + c2 and truncates to short. (0x12, 0x34) gives 0x1234;
        /// results of 0x8000 and above become negative, so (0xFF, 0xFF) gives -1.
        /// </summary>
        private static short MK_SHRT(short c1, short c2)
        {
            int cChar = (ushort)(c1 << 8) | c2;
            return (short)cChar;
        }

        /// <summary>
        /// Packs four bytes with c1 as the highest: (0, 0, 1, 2) gives 0x0102 = 258.
        /// </summary>
        private static int MK_LONG(int c1, int c2, int c3, int c4)
        {
            return (((c1 << 24) | (c2 << 16) | (c3 << 8) | c4));
        }


        /// <summary>
        /// Check digit of val1 in mode 0 or 1; any other mode returns 0. Mode 0 walks from the
        /// rightmost character with weights 2, 1, 2, ..., adds each product plus one when it
        /// exceeds 9, and returns (10 - sum % 10) % 10. For '12': 2 * 2 = 4, then 1 * 1 = 1, sum 5,
        /// result 5.
        /// </summary>
        private void eval_op_chkdgt(ExpVal resVal, ExpVal val1, ExpVal val2)
        {
            char[] weights = {'\x0001', '\x0002', '\x0005', '\x0003', '\x0006',
				'\x0004', '\x0008', '\x0007', '\x000a', '\x0009'};

            if (val1.strVal_ == null || val2.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }

            int mode = (val2.mgNumVal_.NUM_2_LONG());
            int sum = 0;
            int i;
            int j;
            String src1;
            char upperc;
            int val;

            switch (mode)
            {
                /* *** Switch mode */
                case 0:
                    i = 2;
                    for (j = val1.strVal_.Length; j >= 1; --j)
                    {
                        // a_2_long reads only the first character of this suffix; a non-digit
                        // counts as 0.
                        src1 = val1.strVal_.Substring(j - 1);
                        val = (a_2_long(src1, 1) * i);
                        sum += val + ((val > 9) ? 1 : 0);
                        i = 3 - i;
                    } // for
                    sum = sum % 10;
                    if (sum != 0)
                    {
                        sum = 10 - sum;
                    }
                    break;
                /* *** case 1 */
                case 1:
                    // Mode 1 weights each character by the fixed 10-entry table, indexed by its
                    // distance from the right end. Digits count by value, uppercase letters by
                    // alphabet position ('A' is 1), anything else as 0. The result is 11 - sum %
                    // 11 when nonzero, so it can be 10.
                    for (j = val1.strVal_.Length; j >= 1; --j)
                    {
                        i = weights[(val1.strVal_.Length - j) % 10];
                        upperc = Char.ToUpper(val1.strVal_[j - 1]);
                        src1 = val1.strVal_.Substring(j - 1);
                        if (utilStrByteMode_.isDigit(upperc))
                        {
                            val = (a_2_long(src1, 1) * i);
                        }
                        else if (char.IsUpper(src1[0]))
                        {
                            val = ((src1[0] - 'A' + 1) * i);
                        }
                        else
                        {
                            val = 0;
                        }
                        sum += val;
                    } // for
                    sum = sum % 11;
                    if (sum != 0)
                    {
                        sum = 11 - sum;
                    }
                    break;
            }
            constructMagicNum(resVal, sum);
        }

        /// <summary>
        /// Parses the first len characters as decimal, skipping non-digits: ('1a2', 3) gives 12.
        /// len must not exceed str's length.
        /// </summary>
        private int a_2_long(string str, int len)
        {
            int i;
            int result = 0;
            for (i = 0; i < len; ++i)
            {
                if (utilStrByteMode_.isDigit(str[i]))
                {
                    result = result * 10;
                    result += str[i] - '0';
                }
            } //for
            return (result);
        }

        /// <summary>
        /// Four-character sound code. The first character is kept, uppercased, whatever it is. Each
        /// later letter maps through soundx_tab, and a code above '0' that differs from the
        /// previous character's code is written next, up to four characters in all. Non-letters map
        /// to '0', which resets the repeat check. Unused positions keep the '0' from the initial
        /// '0000'.
        /// </summary>
        private void eval_op_soundx(ExpVal resVal, ExpVal val1)
        {
            char[] soundx_tab = {'0', '1', '2', '3', '0', '1', '2', '0', '0', '2',
				'2', '4', '5', '5', '0', '1', '2', '6', '2', '3',
				'0', '1', '0', '2', '0', '2'};
            if (val1.strVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            resVal.Attr_ = 'A';
            resVal.strVal_ = "0000";
            int i, count;
            char c;
            char res;
            char last = ' ';

            for (count = 0, i = 0; i < val1.strVal_.Length; ++i)
            {
                c = (Char.ToUpper(val1.strVal_[i]));
                if (char.IsUpper(c))
                {
                    res = soundx_tab[c - 'A'];
                }
                else
                {
                    res = '0';
                }
                if (i == 0)
                {
                    resVal.strVal_ = setAt(resVal.strVal_, count++, c);
                }
                else if (res > '0' && res != last)
                {
                    resVal.strVal_ = setAt(resVal.strVal_, count++, res);
                    if (count > 3) break;
                }
                last = res;
            } // for

        }

        /// <summary>
        /// Replaces the character at pos, or appends ch when pos is past the end: ('0000', 1, 'X')
        /// gives '0X00'.
        /// </summary>
        private string setAt(String str, int pos, char ch)
        {
            StringBuilder builder = new StringBuilder(str);
            try
            {
                builder[pos] = ch;
            }
            catch (ArgumentOutOfRangeException)
            {
                builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Hex text of a number. Digits come from repeated mod and truncated division by 16 and are
        /// placed from the end of a 30-character buffer; a '-' is prepended for negatives. 255
        /// gives 'FF', -26 gives '-1A', and 0 gives '0' because the loop runs at least once.
        /// </summary>
        private void eval_op_hstr(ExpVal resVal, ExpVal val1)
        {
            NUM_TYPE hexBase, val;
            NUM_TYPE res = new NUM_TYPE(clientManager);
            int len;
            int value;
            char[] s = new char[30];
            StringBuilder res_s = new StringBuilder(s.Length);
            bool neg = false;

            resVal.Attr_ = 'A';
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, resVal.Attr_);
                return;
            }

            hexBase = new NUM_TYPE(clientManager);
            hexBase.num_4_a_std("16");
            val = new NUM_TYPE(val1.mgNumVal_, clientManager);
            if (val.num_is_neg())
            {
                neg = true;
                val.num_abs();
            }
            len = 0;
            do
            {
                res = NUM_TYPE.mod(val, hexBase);
                val = NUM_TYPE.div(val, hexBase);
                val.num_trunc(0);
                value = res.NUM_2_LONG();
                ++len;
                int_2_hex(s, s.Length - len, 1, value, '\0');
            } while (!val.num_is_zero());
            if (neg)
            {
                ++len;
                s[s.Length - len] = '-';
            }
            value = s.Length - len;
            for (; value < s.Length; ++value)
            {
                res_s.Append(s[value]);
            }
            resVal.strVal_ = res_s.ToString();
        }

        private int int_2_hex(char[] str, int strPos, int len, int n, int lead)
        {
            // Writes n's uppercase hex digits right-aligned into len positions starting at strPos,
            // stopping early when n runs out. eval_op_hstr passes len 1, so exactly one digit
            // lands at strPos.
            int cnt = len;

            do
            {
                int idig = n % 16;
                if (idig < 10)
                {
                    str[(--cnt) + strPos] = (char)('0' + idig);
                }
                else
                {
                    str[(--cnt) + strPos] = (char)('A' + idig - 10);
                }
                n /= 16;
            } while (cnt > 0 && n != 0);

            return lib_a_fill(str, len, cnt + strPos, lead);
        }


        //lead is always zero from all locations
        private int lib_a_fill(char[] str, int len, int pos, int lead)
        {
            // With a NUL lead, the len - pos characters starting at pos are moved to the front and
            // the vacated tail is filled with spaces, but only when both len - pos and pos are
            // positive. For the call from int_2_hex with len 1 and strPos 29, len becomes -28 and
            // nothing moves. A non-NUL lead fills the first pos positions instead.
            if (lead == '\0')
            {
                len -= pos;
                if (len > 0 && pos > 0)
                {
                    memcpy(str, 0, str, pos, len);
                    memset(str, len, ' ', pos);
                }
            }
            else
            {
                if (pos > 0)
                {
                    memset(str, 0, (char)lead, pos);
                }
            }
            return (len);
        }


        /// <summary>
        /// Parses hex text one character at a time. Characters that are not hex digits add nothing
        /// and are skipped; '0' is accepted explicitly because its digit value is 0. A '-' seen
        /// before any digit makes the result negative, and a later '-' is ignored. '-1F' gives -31,
        /// and '0x1F' gives 31.
        /// </summary>
        private void eval_op_hval(ExpVal resVal, ExpVal val1)
        {
            NUM_TYPE hexBase = new NUM_TYPE(clientManager);
            NUM_TYPE value = new NUM_TYPE(clientManager);
            int num;
            int val;
            char ch = '\0';
            int started = 0;
            bool neg = false;

            if (val1.strVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }

            //need to interpit a hex string assuming that we have a string in the form 9fff etc
            hexBase.num_4_a_std("16");
            resVal.mgNumVal_ = new NUM_TYPE(clientManager);
            resVal.mgNumVal_.NUM_ZERO();
            for (num = 0; num < val1.strVal_.Length; num++)
            {
                ch = (val1.strVal_[num]);
                if (ch == '-' && started == 0)
                {
                    neg = true;
                }
                val = hex_2_long(val1.strVal_, num, 1);
                if (val != 0 || ch == '0')
                {
                    started = 1;
                    resVal.mgNumVal_ = NUM_TYPE.mul(resVal.mgNumVal_, hexBase);
                    value.NUM_4_LONG(val);
                    resVal.mgNumVal_ = NUM_TYPE.add(resVal.mgNumVal_, value);
                }
            } //for
            if (neg)
            {
                resVal.mgNumVal_.num_neg();
            }
            resVal.Attr_ = 'N';
        }

        /// <summary>
        /// Hex value of len characters starting at strCount, skipping characters that are not hex
        /// digits.
        /// </summary>
        private int hex_2_long(string str, int strCount, int len)
        {
            int num;
            int result = 0;
            for (num = strCount; num < strCount + len; ++num)
            {
                char hc = char.ToUpper(str[num]);
                if (utilStrByteMode_.isDigit(hc))
                {
                    result = result * 16;
                    result += hc - '0';
                }
                else if (hc >= 'A' && hc <= 'F')
                {
                    result = result * 16;
                    result += hc - 'A' + 10;
                }
            } //for
            return (result);
        }

        private void eval_op_chr(ExpVal resVal, ExpVal val1)
        {
            resVal.Attr_ = 'A';
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            // The cast keeps only the low 16 bits of the number.
            char val = (char)(val1.mgNumVal_.NUM_2_LONG());
            resVal.strVal_ = "" + val;
        }

        private void eval_op_asc(ExpVal resVal, ExpVal val1)
        {
            // Code of the first character as a number, 0 for an empty string. Opcode 506, by
            // contrast, returns null for empty text.
            int ascii;

            if (val1.strVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            if (val1.strVal_.Length == 0)
            {
                ascii = 0;
            }
            else
            {
                ascii = val1.strVal_[0];
            }
            constructMagicNum(resVal, ascii);
        }

        /// <summary>
        /// Raw form of a number as text. After num_4_std_long() is applied when NUM_IS_LONG()
        /// holds, the first len entries of data_ (at least 2) each become one character.
        /// </summary>
        private void eval_op_mstr(ExpVal resVal, ExpVal val1, ExpVal val2)
        {
            resVal.Attr_ = 'A';
            if (val1.mgNumVal_ == null || val2.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }

            NUM_TYPE val = new NUM_TYPE(val1.mgNumVal_, clientManager);
            if (val.NUM_IS_LONG())
            {
                val.num_4_std_long();
            }
            int len = (val2.mgNumVal_.NUM_2_LONG());
            len = System.Math.Max(len, 2);


            char[] cStr = new char[len];
            for (int i = 0; i < len; ++i)
            {
                cStr[i] = (char)(val.data_[i]);
            }

            resVal.strVal_ = new String(cStr);
        }

        /// <summary>
        /// Reverse of the previous conversion. Each character is cut to a signed byte, and at most
        /// the first 20 bytes are handed to NUM_TYPE.
        /// </summary>
        private void eval_op_mval(ExpVal resVal, ExpVal val1)
        {
            resVal.Attr_ = 'N';
            if (val1.strVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }

            resVal.mgNumVal_ = new NUM_TYPE(clientManager);
            resVal.mgNumVal_.NUM_SET_ZERO();

            int len = System.Math.Min(val1.strVal_.Length, 20);

            sbyte[] cStr = new sbyte[val1.strVal_.Length];
            for (int i = 0; i != val1.strVal_.Length; i++)
            {
                cStr[i] = (sbyte)(val1.strVal_[i]);
            }
            resVal.mgNumVal_ = new NUM_TYPE(cStr, 0, len, clientManager);
        }

        /// <summary>
        /// Date number to text using the format in val2, through displayConvertor.to_a with a
        /// 100-character limit and the task's component index.
        /// </summary>
        private void eval_op_dstr(ExpVal resVal, ExpVal val1, ExpVal val2, DisplayConvertor displayConvertor)
        {
            resVal.Attr_ = 'U';
            if (val1.mgNumVal_ == null || val2.strVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }
            resVal.strVal_ = displayConvertor.to_a(resVal.strVal_, 100,
                val1.mgNumVal_.NUM_2_ULONG(), val2.strVal_, expTask_.getCompIdx());
        }

        /// <summary>
        /// Time number to text through time_2_a; milliSeconds distinguishes opcode 451 from 107.
        /// </summary>
        private void eval_op_tstr(ExpVal resVal, ExpVal val1, ExpVal val2,
		DisplayConvertor displayConvertor, bool milliSeconds)
        {
            resVal.Attr_ = 'A';
            if (val1.mgNumVal_ == null || val2.strVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            resVal.strVal_ = displayConvertor.time_2_a(resVal.strVal_, 100,
						    val1.mgNumVal_.NUM_2_ULONG(), val2.strVal_, expTask_.getCompIdx(), milliSeconds);
        }



        /// <summary>
        /// Text to date number using the format in val2. A result at or above
        /// DisplayConvertor.INVALID becomes 0.
        /// </summary>
        private void eval_op_dval(ExpVal resVal, ExpVal val1,
            ExpVal val2, DisplayConvertor displayConvertor)
        {

            char[] s = null;
            int lVal = 0;

            if (val1.strVal_ == null || val2.strVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }

            if (val1.Attr_ == 'U' && (val1.strVal_.Length + 2 > 20))
            {
                s = new char[val1.strVal_.Length + 2];
                memcpy(s, 0, val1.strVal_.ToCharArray(), 0, val1.strVal_.Length);
            }

            lVal = displayConvertor.a_2_date(val1.strVal_, val2.strVal_, expTask_.getCompIdx());
            if (lVal >= DisplayConvertor.INVALID)//invalid date
            {
                lVal = 0;
            }
            constructMagicNum(resVal, lVal);
        }

        /// <summary>
        /// Text to time number using a 'T' picture built from val2. Invalid results become 0.
        /// </summary>
        private void eval_op_tval(ExpVal resVal, ExpVal val1, ExpVal val2,
            DisplayConvertor displayConvertor, bool milliSeconds)
        {
            if (val1.strVal_ == null || val2.strVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            int ival;
            PIC pic = new PIC(val2.strVal_, 'T', clientManager, expTask_.getCompIdx());

            ival = displayConvertor.a_2_time(val1.strVal_, pic, milliSeconds);
            if (ival >= DisplayConvertor.INVALID)//invalid time
            {
                ival = 0;
            }
            constructMagicNum(resVal, ival);
        }

        private void eval_op_day(ExpVal resVal, ExpVal val1)
        {
            // Opcodes 109 to 112 and 117 to 119 each select one part of a broken-down date or time
            // by index.
            eval_op_date_brk(resVal, val1.mgNumVal_, 0);
        }

        private void eval_op_month(ExpVal resVal, ExpVal val1)
        {
            eval_op_date_brk(resVal, val1.mgNumVal_, 1);
        }

        private void eval_op_year(ExpVal resVal, ExpVal val1)
        {
            eval_op_date_brk(resVal, val1.mgNumVal_, 2);
        }

        private void eval_op_dow(ExpVal resVal, ExpVal val1)
        {
            eval_op_date_brk(resVal, val1.mgNumVal_, 3);
        }

        private void eval_op_second(ExpVal resVal, ExpVal val1)
        {
            eval_op_time_brk(resVal, val1.mgNumVal_, 2);
        }

        private void eval_op_minute(ExpVal resVal, ExpVal val1)
        {
            eval_op_time_brk(resVal, val1.mgNumVal_, 1);
        }

        private void eval_op_hour(ExpVal resVal, ExpVal val1)
        {
            eval_op_time_brk(resVal, val1.mgNumVal_, 0);
        }

        /// <summary>
        /// Splits a date number with date_break_datemode and returns the day (0), month (1), year
        /// (2) or day of week (3). Index 4 returns the year offset from getUtilDateJpn; other
        /// indices give 0.
        /// </summary>
        protected internal virtual void eval_op_date_brk(ExpVal resVal, NUM_TYPE val1, int typ)
        {
            if (val1 == null)
            {
                setNull(resVal, 'N');
                return;
            }

            int year, month, day, doy, dow;
            int lVal = (val1.NUM_2_LONG());
            DisplayConvertor.DateBreakParams p = displayConvertor.getNewDateBreakParams();
            displayConvertor.date_break_datemode(p, lVal, false, expTask_.getCompIdx());
            year = p.year;
            month = p.month;
            day = p.day;
            doy = p.doy;
            dow = p.dow;

            switch (typ)
            {
                case 0:
                    lVal = day;
                    break;
                case 1:
                    lVal = month;
                    break;
                case 2:
                    lVal = year;
                    break;
                case 3:
                    lVal = dow;
                    break;
                case 4:
                    lVal = clientManager.getUtilDateJpn().date_jpn_year_ofs(year, doy);
                    break;
                default:
                    lVal = 0;
                    break;
            }
            constructMagicNum(resVal, lVal);
        }

        /// <summary>
        /// Splits a time number with time_break and returns the hour (0), minute (1) or second (2);
        /// other indices give 0.
        /// </summary>
        private void eval_op_time_brk(ExpVal resVal, NUM_TYPE val1, int typ)
        {
            if (val1 == null)
            {
                setNull(resVal, 'N');
                return;
            }

            int hour, minute, second;
            int lVal = (val1.NUM_2_ULONG());
            DisplayConvertor.TimeBreakParams p = displayConvertor.getNewTimeBreakParams();
            DisplayConvertor.time_break(p, lVal);
            hour = p.hour;
            minute = p.minute;
            second = p.second;
            switch (typ)
            {
                case 0:
                    lVal = hour;
                    break;
                case 1:
                    lVal = minute;
                    break;
                case 2:
                    lVal = second;
                    break;
                default:
                    lVal = 0;
                    break;

            }
            constructMagicNum(resVal, lVal);
        }

        /// <summary>
        /// n + 6 is formatted as a date with the day format of eval_op_cdow, so 1 becomes date
        /// number 7. mul_add skips the multiply because mul is 0.
        /// </summary>
        private void eval_op_ndow(ExpVal resVal, ExpVal val1, DisplayConvertor displayConvertor)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            val1.mgNumVal_ = this.mul_add(val1.mgNumVal_, 0, 6);
            eval_op_cdow(resVal, val1.mgNumVal_, displayConvertor);
        }

        /// <summary>
        /// n * 31 - 30 is formatted as a date with the format of eval_op_cmonth, so 2 becomes date
        /// number 32.
        /// </summary>
        private void eval_op_nmonth(ExpVal resVal, ExpVal val1, DisplayConvertor displayConvertor)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            val1.mgNumVal_ = mul_add(val1.mgNumVal_, 31, -30);
            eval_op_cmonth(resVal, val1.mgNumVal_, displayConvertor);
        }

        /// <summary>
        /// Computes num * mul + add, but a zero mul or add skips that step rather than applying it,
        /// so mul_add(x, 0, 6) is x + 6, not 6. A null num gives null.
        /// </summary>
        protected internal virtual NUM_TYPE mul_add(NUM_TYPE num, int mul, int add)
        {

            NUM_TYPE val = new NUM_TYPE(clientManager);
            if (num == null)
            {
                return null;
            }
            if (mul != 0)
            {
                val.NUM_4_LONG(mul);
                num = NUM_TYPE.mul(num, val);
            }
            if (add != 0)
            {
                val.NUM_4_LONG(add);
                num = NUM_TYPE.add(num, val);
            }
            return num;
        }

        private void eval_op_cdow(ExpVal resVal, NUM_TYPE val1, DisplayConvertor displayConvertor)
        {
            // Formats the date number through eval_op_date_str with a fixed format string;
            // eval_op_cmonth does the same with its own format.
            eval_op_date_str(resVal, val1, "WWWWWWWWWWT", displayConvertor);
        }

        protected internal virtual void eval_op_cmonth(ExpVal resVal, NUM_TYPE val1, DisplayConvertor displayConvertor)
        {
            eval_op_date_str(resVal, val1, "MMMMMMMMMMT", displayConvertor);
        }

        /// <summary>
        /// Date number formatted as 'A' with format and a 10-character limit; a null number gives
        /// null.
        /// </summary>
        protected internal virtual void eval_op_date_str(ExpVal resVal, NUM_TYPE val1, String format,
            DisplayConvertor displayConvertor)
        {
            resVal.Attr_ = 'A';
            if (val1 == null)
            {
                setNull(resVal, 'A');
                return;
            }
            int lVal = (val1.NUM_2_ULONG());

            resVal.strVal_ = displayConvertor.to_a(resVal.strVal_, 10, lVal, format, expTask_.getCompIdx());
        }

        private void eval_op_delay(ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                return;
            }
            val1.mgNumVal_.NUM_2_ULONG();
        }

        /// <summary>
        /// Idle count. DateTime.Now ticks, which are 100 ns units, are shifted by a fixed offset,
        /// divided by 10000 and compared with getLastActionTime. The difference becomes whole
        /// seconds, then whole idle periods cnt, and the result is cnt * idle * 10. With idle 5 and
        /// 12 seconds elapsed, cnt is 2 and the result is 100. An idle time of 0 or less gives 0.
        /// </summary>
        private void eval_op_idle(ExpVal resVal)
        {
            int cnt = 0;

            int idle = clientManager.getEnvironment().getIdleTime(expTask_.getCompIdx());

            if (idle > 0)
            {
                cnt = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000 - clientManager.getLastActionTime()) / 1000 / idle;
            }
            resVal.mgNumVal_ = new NUM_TYPE(clientManager);
            resVal.Attr_ = 'N';
            resVal.mgNumVal_.NUM_4_LONG(cnt * idle * 10);
        }

        /// <summary>
        /// Adds years, months and days to a date. Months are normalized through idx = month + year
        /// * 12: 2020-11 plus 3 months gives idx 24254, which is year 2021, month 2. An invalid day
        /// is retried up to four times, one day lower each time, so the 31st moved into a 30-day
        /// month lands on the 30th. Any null argument gives null.
        /// </summary>
        private void eval_op_adddate(ExpVal resVal, ExpVal val1, ExpVal val2, ExpVal val3, ExpVal val4)
        {
            if (val1.mgNumVal_ == null || val2.mgNumVal_ == null ||
                val3.mgNumVal_ == null || val4.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            int year, month, day, lVal;
            int i, idx, doy, time_part, dayShift;
            int dow;
            lVal = (val1.mgNumVal_.NUM_2_LONG());
            DisplayConvertor.DateBreakParams p = displayConvertor.getNewDateBreakParams();
            displayConvertor.date_break_datemode(p, lVal, false, expTask_.getCompIdx());
            year = p.year;
            month = p.month;
            day = p.day;
            doy = p.doy;
            dow = p.dow;
            // In date mode 'B', years are shifted down by 543 before the arithmetic, and never
            // below 0.
            if (clientManager.getEnvironment().getDateMode(expTask_.getCompIdx()) == 'B')// DATE_MODE_BUDDHIST
            {
                year = System.Math.Max(year - 543, 0);
            }
            year += val2.mgNumVal_.NUM_2_LONG();
            month += val3.mgNumVal_.NUM_2_LONG();
            time_part = val4.mgNumVal_.NUM_2_LONG();
            // A zero day with nonzero year, month and days is computed from day 1, and that extra
            // day is removed again after the days are added.
            dayShift = ((day == 0) && (year != 0) && (month != 0) && (time_part != 0)) ? 1 : 0;

            idx = month + year * 12;
            year = (idx - 1) / 12;
            month = ((idx - 1) % 12) + 1;
            for (i = 0; i < 4; i++)
            {
                lVal = clientManager.getDisplayConvertor().date_4_calender(
                    year, month, day + dayShift, 0, false);
                if (lVal < DisplayConvertor.INVALID)
                {
                    break;
                }
                --day;
            }
            // A date still invalid after the retries gives 0. A valid one gets the days added and
            // is kept at 0 or above.
            if (lVal == DisplayConvertor.INVALID)
            {
                lVal = 0;
            }
            else
            {
                lVal += time_part - dayShift;
                lVal = System.Math.Max(lVal, 0);
            }
            constructMagicNum(resVal, lVal);
        }

        /// <summary>
        /// Adds hours, minutes and seconds to a time counted in seconds: 3600 plus (1, 30, 0) gives
        /// 3600 + 3600 + 1800 = 9000. Nothing wraps at 24 hours.
        /// </summary>
        private void eval_op_addtime(ExpVal resVal, ExpVal val1, ExpVal val2, ExpVal val3, ExpVal val4)
        {
            if (val1.mgNumVal_ == null || val2.mgNumVal_ == null ||
                val3.mgNumVal_ == null || val4.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            int lVal = (val1.mgNumVal_.NUM_2_ULONG() +
                        ((val2.mgNumVal_.NUM_2_LONG()) * 3600) +
                        ((val3.mgNumVal_.NUM_2_LONG()) * 60) + (val4.mgNumVal_.NUM_2_LONG()));
            constructMagicNum(resVal, lVal);
        }

        /// <summary>
        /// First day of the month, found by subtracting day - 1 from the date number; date 0 stays
        /// 0.
        /// </summary>
        private void eval_op_bom(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            int num = (val1.mgNumVal_.NUM_2_ULONG());
            if (num != 0)
            {
                int year, month, day, doy, dow;
                DisplayConvertor.DateBreakParams p = displayConvertor.getNewDateBreakParams();
                displayConvertor.date_break_datemode(p, num, false, expTask_.getCompIdx());
                year = p.year;
                month = p.month;
                day = p.day;
                doy = p.doy;
                dow = p.dow;

                num -= (day - 1);
            }
            constructMagicNum(resVal, num);
        }

        /// <summary>
        /// January 1 of the date's year; date 0 stays 0.
        /// </summary>
        private void eval_op_boy(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }

            int num = val1.mgNumVal_.NUM_2_ULONG();
            if (num != 0)
            {
                int year, month, day, doy, dow;
                DisplayConvertor.DateBreakParams p = displayConvertor.getNewDateBreakParams();
                displayConvertor.date_break_datemode(p, num, false, expTask_.getCompIdx());
                year = p.year;
                doy = p.doy;
                dow = p.dow;
                day = 1;
                month = 1;
                if (clientManager.getEnvironment().getDateMode(expTask_.getCompIdx()) == 'B')
                {
                    year = System.Math.Max(year - 543, 0);
                }
                num = clientManager.getDisplayConvertor().date_4_calender(year, month, day, 0, false);
            }
            constructMagicNum(resVal, num);
        }

        /// <summary>
        /// Last day of the month. Tries day 31 and steps down, up to four tries, until the date is
        /// valid (so 30, 29 or 28).
        /// </summary>
        private void eval_op_eom(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }

            int num = val1.mgNumVal_.NUM_2_ULONG();
            if (num != 0)
            {
                int year, month, day, i, doy, dow;
                DisplayConvertor.DateBreakParams p = displayConvertor.getNewDateBreakParams();
                displayConvertor.date_break_datemode(p, num, false, expTask_.getCompIdx());
                year = p.year;
                month = p.month;
                doy = p.doy;
                dow = p.dow;
                day = 31;
                if (clientManager.getEnvironment().getDateMode(expTask_.getCompIdx()) == 'B')
                {
                    year = System.Math.Max(year - 543, 0);
                }
                for (i = 0; i < 4; i++)
                {
                    num = clientManager.getDisplayConvertor().date_4_calender(year, month, day, 0, false);
                    if (num < DisplayConvertor.INVALID) break;
                    --day;
                }
            }
            constructMagicNum(resVal, num);
        }

        /// <summary>
        /// December 31 of the date's year; date 0 stays 0.
        /// </summary>
        private void eval_op_eoy(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            int num = (val1.mgNumVal_.NUM_2_ULONG());
            if (num != 0)
            {
                int year, month, day, doy, dow;
                DisplayConvertor.DateBreakParams p = displayConvertor.getNewDateBreakParams();
                displayConvertor.date_break_datemode(p, num, false, expTask_.getCompIdx());
                year = p.year;
                doy = p.doy;
                dow = p.dow;
                month = 12;
                day = 31;
                if (clientManager.getEnvironment().getDateMode(expTask_.getCompIdx()) == 'B')
                {
                    year = System.Math.Max(year - 543, 0);
                }
                num = clientManager.getDisplayConvertor().date_4_calender(year, month, day, 0, false);
            }
            constructMagicNum(resVal, num);
        }


        /// <summary>
        /// Opcodes 189 to 192 read click properties 0 to 3 as numbers.
        /// </summary>
        private void eval_op_lastclick(ExpVal resVal, int opcode)
        {
            resVal.Attr_ = 'N';
            resVal.mgNumVal_ = new NUM_TYPE(clientManager);
            switch (opcode)
            {

                case 189:
                    resVal.mgNumVal_.NUM_4_LONG(clientManager.getClickProp(0));
                    break;
                case 190:
                    resVal.mgNumVal_.NUM_4_LONG(clientManager.getClickProp(1));
                    break;
                case 191:
                    resVal.mgNumVal_.NUM_4_LONG(clientManager.getClickProp(2));
                    break;
                case 192:
                    resVal.mgNumVal_.NUM_4_LONG(clientManager.getClickProp(3));
                    break;
            }
        }

        /// <summary>
        /// Returns token number val2 (1-based) of val1, where the whole trimmed val3 is the
        /// separator. For ('a,b,c', 2, ',') the loop takes 'a', then 'b'. Asking for 3 returns the
        /// trailing 'c', and asking for 4 returns ''. An empty source or a count below 1 gives ''.
        /// Any null argument gives a null 'U'.
        /// </summary>
        private void eval_op_strtok(ExpVal resVal, ExpVal val1, ExpVal val2, ExpVal val3)
        {
            StringBuilder sb;
            string data;
            int count, num;
            String delims;
            String ret = "";

            if (val1.strVal_ == null || val2.mgNumVal_ == null || val3.strVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }

            if (val1.strVal_.Length > 0 && val3.strVal_.Length > 0)
            {
                sb = new StringBuilder(val1.strVal_.Length + 2);
                num = val2.mgNumVal_.NUM_2_LONG();
                if (num > 0)
                {
                    // A delimiter made only of spaces trims to empty; then only token 1 returns
                    // the whole text.
                    delims = val3.strVal_.Trim();
                    sb.Append(val1.strVal_);
                    if (delims.Length == 0)
                    {
                        //if delim is empty string or contain only spaces then return the whole string
                        if (num == 1)
                            ret = sb.ToString();
                    }
                    else
                    {
                        data = sb.ToString();
                        for (count = 0; count < num; count++)
                        {
                            // ret is the suffix starting at the next delimiter. Its length locates
                            // the token in front of it, and data then moves past both the token
                            // and the delimiter.
                            ret = strstr(data, delims);
                            if (ret == null)
                            {
                                // When no delimiter is left, the remaining text is the result only
                                // if it is the requested token; otherwise that token does not
                                // exist.
                                if (count != num - 1)
                                {
                                    break;
                                }
                                ret = data;
                                break;
                            }
                            ret = data.Substring(0, data.Length - ret.Length);
                            data = data.Substring(ret.Length + delims.Length);
                        }
                    }
                }
            }
            if (ret != null)
            {
                resVal.Attr_ = 'U';
                resVal.strVal_ = ret;
            }
            else
            {
                resVal.Attr_ = 'U';
                resVal.strVal_ = "";
            }

            // An untrimmed empty delimiter with token 1 also returns the whole source.
            num = val2.mgNumVal_.NUM_2_LONG();
            if (val1.strVal_.Length > 0 && val3.strVal_.Length == 0 && num == 1)
            {
                resVal.Attr_ = 'U';
                resVal.strVal_ = val1.strVal_;
            }

        }

        /// <summary>
        /// A negative amount calls dbRound with its magnitude; zero or positive calls round.
        /// </summary>
        private void eval_op_dbround(ExpVal resVal, ExpVal val1, ExpVal val2)
        {
            if (val1.mgNumVal_ == null || val2.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            else
            {
                resVal.mgNumVal_ = new NUM_TYPE(val1.mgNumVal_, clientManager);
                int amount = val2.mgNumVal_.NUM_2_LONG();

                if (amount < 0)
                {
                    resVal.mgNumVal_.dbRound(-amount);
                }
                else
                {
                    resVal.mgNumVal_.round(amount);
                }
                resVal.Attr_ = 'N';
            }
        }

        /// <summary>
        /// Picture of a field by item number. A nonzero second argument prefers the picture of the
        /// field's control when there is one. Blob and vector fields, and missing fields, give a
        /// lone NUL character.
        /// </summary>
        private void eval_op_varpic(ExpVal resVal, ExpVal val1, ExpVal val2)
        {

            int itm;
            Field arg;
            Control currControl = null;

            if (val2.mgNumVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'U');
                return;
            }

            int num = (val2.mgNumVal_.NUM_2_LONG());

            itm = (val1.mgNumVal_.NUM_2_LONG());
            resVal.Attr_ = 'U';

            try
            {
                // Lookup failures are handled as a missing field.
                arg = getField_(itm);
            }
            catch (SystemException)
            {
                arg = null;
            }
            if (arg == null)
            {
                clientManager.writeErrorToLog("ExpressionEvaluator.eval_op_varpic there is no control number " + itm);
                resVal.strVal_ = "\0";
            }
            else
            {
                if (num != 0)
                {
                    currControl = arg.getCtrl();
                    if (currControl != null)
                    {
                        resVal.strVal_ = currControl.getPIC().getFormat();
                        return;
                    }
                }
                if ((arg.getType() != 'O') && (arg.getType() != 'V'))//v for object vector
                {
                    resVal.strVal_ = arg.getPicture();
                }
                else
                {
                    resVal.strVal_ = "\0";
                }
            }
        }

        /// <summary>
        /// Type letter of a field, returned as NUL followed by the letter. 'B' is reported as 'L',
        /// 'O' as 'B', and memo fields as 'M', with the memo test taking priority.
        /// </summary>
        private void eval_op_varattr(ExpVal resVal, ExpVal val1)
        {
            int itm;
            char type;
            Field arg = null;

            resVal.Attr_ = 'A';
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            itm = (val1.mgNumVal_.NUM_2_LONG());
            try
            {
                arg = getField_(itm);
            }
            catch (SystemException)
            {
                arg = null;
            }

            if (arg == null)
            {
                clientManager.writeErrorToLog("ExpressionEvaluator.eval_op_varattr there is no control number " + itm);
                resVal.strVal_ = "\0";
            }
            else
            {
                type = arg.getType();
                if (type == 'B')
                {
                    type = 'L';
                }

                if (type == 'O')
                {
                    type = 'B';
                }

                if (arg.isTypeMemo())
                {
                    type = 'M';
                }

                resVal.strVal_ = "\0" + type;
            }
        }

        /// <summary>
        /// Window property of a generation's task. The option X, Y, W or H, case-insensitive and
        /// exactly one character unless the generation is TRIGGER_TASK, goes to win_prop_get with
        /// the task's window number. Other options, an out-of-range generation or a missing task
        /// give 0.
        /// </summary>
        private void eval_op_win_box(ExpVal resVal, ExpVal val1, ExpVal val2)
        {
            int num, len;
            Task task;
            String options;
            char opt;
            int ret = 0;

            if (val1.mgNumVal_ == null || val2.strVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            num = val1.mgNumVal_.NUM_2_LONG();
            constructMagicNum(resVal, 0);
            // A nonzero number whose integer form is 0 returns 0 here.
            if (!(val1.mgNumVal_.num_is_zero()) && num == 0)
            {
                return;
            }
            len = val2.strVal_.Length;
            if ((num >= 0 && num < expTask_.getTaskDepth(false) && len == 1) || num == TRIGGER_TASK)
            {
                options = val2.strVal_;
                opt = char.ToUpper(options[0]);
                task = getTaskGeneration_(num);
                if (task == null)
                {
                    resVal.mgNumVal_.NUM_SET_ZERO();
                    return;
                }
                ret = task.getWinNum();
                if (opt == 'X' || opt == 'Y' || opt == 'W' || opt == 'H')
                {
                    ret = guiManager.win_prop_get(ret, opt);
                }
                else
                {
                    return;
                }
                resVal.mgNumVal_.NUM_4_LONG(ret);
            }
        }

        /// <summary>
        /// Name of the last clicked control of the context task, or of expTask_ when there is no
        /// context task. No control, or a null name, gives ''.
        /// </summary>
        private void eval_op_ctrl_name(ExpVal resVal)
        {
            String ctrlNameStr;
            Task task = ((expTask_.getContextTask() == null) ? expTask_ : expTask_.getContextTask());
            Control ctrl = task.getLastClickedControl();
            if (ctrl == null)
            {
                ctrlNameStr = "";
            }
            else
            {
                ctrlNameStr = ctrl.getControlName();
            }
            if ((ctrlNameStr != null) && ctrlNameStr.Length > 0)
            {
                resVal.strVal_ = ctrlNameStr;
            }
            else
            {
                resVal.strVal_ = "";
            }
            resVal.Attr_ = 'A';
        }

        /// <summary>
        /// Fills null_parm with a null value. For 173 the type comes from exp_attr: 'U' maps to
        /// 491; 'A', 'M', 'O' and 'V' to 174; 'N' to 175; 'B' to 176; 'D' to 177; 'T' to 178; other
        /// types stay 173. The value is the type's fixed placeholder: '' for text, false for
        /// booleans, and for numbers either fixed integers or a zero-filled byte array.
        /// </summary>
        private void exp_null_val_get(char exp_attr, int opcode, ExpVal null_parm)
        {
            String tmp = "";
            int i = 0;
            null_parm.isNull_ = true;

            if (opcode == 173)
            {
                null_parm.Attr_ = exp_attr;
                if (exp_attr == 'A')
                {
                    tmp = "";
                }
                switch (exp_attr)
                {
                    case 'U':
                        opcode = 491;
                        break;
                    case 'A':
                    case 'M':
                    case 'O':
                    case 'V':
                        opcode = 174;
                        break;
                    case 'N':
                        opcode = 175;
                        break;
                    case 'B':
                        opcode = 176;
                        break;
                    case 'D':
                        opcode = 177;
                        break;
                    case 'T':
                        opcode = 178;
                        break;
                    case 'S':
                    case 'R':
                        break;
                    default: break;
                } //switch
            } // if
            switch (opcode)
            {
                // Text nulls become 'A' unless the attribute is already 'O' or 'V'. A 173 with an
                // unmapped type also ends here.
                case 173:
                case 174:
                    switch (exp_attr)
                    {
                        case 'O':
                        case 'V':
                            break;
                        default:
                            null_parm.Attr_ = 'A';
                            break;
                    }
                    tmp = "";
                    break;
                case 175:
                    null_parm.Attr_ = 'N';
                    break;
                case 176:
                    null_parm.Attr_ = 'B';
                    i = 0;
                    break;
                // Dates and times get fixed integers through constructMagicNum, so they still
                // carry a number while marked null.
                case 177:
                    null_parm.Attr_ = 'N';
                    i = int.Parse("693961");
                    break;
                case 178:
                    null_parm.Attr_ = 'N';
                    i = int.Parse("0");
                    break;
                case 491:
                    switch (exp_attr)
                    {
                        case 'O':
                        case 'V':
                            break;
                        default:
                            null_parm.Attr_ = 'U';
                            break;
                    }
                    tmp = "";
                    break;
                default:
                    break;
            }
            switch (null_parm.Attr_)
            {
                case 'A':
                case 'O':
                case 'V':
                    null_parm.strVal_ = tmp;
                    break;
                case 'N':
                    if (opcode == 175)
                    {
                        sbyte[] a = new sbyte[20];
                        for (int j = 0; j < a.Length; j++)
                        {
                            a[j] = 0;
                        }
                        null_parm.mgNumVal_ = new NUM_TYPE(a, clientManager);
                    }
                    else
                    {
                        constructMagicNum(null_parm, i);
                    }
                    break;
                case 'B':
                    null_parm.boolVal_ = false;
                    break;
                case 'U':
                    null_parm.strVal_ = tmp;
                    break;
                default: break;
            } //switch
        }


        /// <summary>
        /// Field value by 1-based item number, where TRIGGER_TASK means the context task's current
        /// field. With is_previous, the owning task's setEvalOldValues(true) is on during the read
        /// and set back to false afterwards. A missing field, or an original value of null, gives a
        /// null with attribute ' '.
        /// </summary>
        private void exp_get_var(ExpVal resVal, ExpVal val1, bool is_previous)
        {
            int itm;
            Field arg = null;

            if (val1.mgNumVal_ != null)
            {
                itm = (val1.mgNumVal_.NUM_2_LONG());
                arg = getField_(itm);
            }
            if (arg == null)
            {
                setNull(resVal, ' ');
                return;
            }

            if (is_previous)
            {
               arg.getTask().setEvalOldValues(true);
            }
            if (arg.isOriginalValueNull())
            {
                setNull(resVal, ' ');
            }
            else set_var(resVal, arg.getType(), arg.getValue(true), null);

            if (is_previous)
            {
               arg.getTask().setEvalOldValues(false);
            }
        }

        /// <summary>
        /// True when the field's value in the current record differs from its value in the original
        /// record of the field's task.
        /// </summary>
        private void eval_op_varmod(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'B');
                return;
            }
            int itm = (val1.mgNumVal_.NUM_2_LONG());
            Field arg = getField_(itm);
            resVal.Attr_ = 'B';
            resVal.boolVal_ = false;
            if (arg != null)
            {
                int indx = (arg.getId());
                DataView dview = arg.getTask().getDataView();
                Record currRec = dview.getCurrRec();
                resVal.boolVal_ = !currRec.fldValsEqual(dview.getOriginalRec(), indx);
            }
        }

        /// <summary>
        /// Item number of the current field of generation gen. getCurrFieldIdx is 0-based, hence +
        /// 1. An out-of-range generation gives 0.
        /// </summary>
        private void eval_op_varinp(ExpVal resVal, ExpVal val1)
        {
            int indx = 0;
            int gen = 0;
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            gen = (val1.mgNumVal_.NUM_2_LONG());
            if (gen >= 0 && gen < expTask_.getTaskDepth(false))
            {
                Task task_a = expTask_.getTaskAncestor(gen);
                indx = task_a.ctl_itm_4_parent_vee(0, task_a.getCurrFieldIdx() + 1);
            }
            constructMagicNum(resVal, indx);
        }

        /// <summary>
        /// Field name, or '' when the item number has no field.
        /// </summary>
        private void eval_op_varname(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            int itm = (val1.mgNumVal_.NUM_2_LONG());
            String name;
            Field arg = getField_(itm);
            if (arg != null)
            {
                name = arg.getName();
            }
            else
            {
                name = "";
            }
            resVal.strVal_ = name;
            resVal.Attr_ = 'A';
        }

        /// <summary>
        /// Whether the generation's current record is modified; false for the main program or an
        /// out-of-range generation.
        /// </summary>
        private void eval_op_viewmod(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'B');
                return;
            }
            int gen = (val1.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                Task task = getTaskGeneration_(gen);
                if (!task.isMainProg())
                {
                    resVal.boolVal_ = task.getDataView().getCurrRec().modified();
                }
                else
                {
                    resVal.boolVal_ = false;
                }
            }
            else
            {
                resVal.boolVal_ = false;
            }
            resVal.Attr_ = 'B';
        }


        /// <summary>
        /// Break level of a generation's task. For a task that is neither TRIGGER_TASK nor
        /// expTask_, a level equal to BRK_LEVEL_REC_MAIN is reported as 'MP' for the main program,
        /// or as 'SUBFORM' when path entry gen - 1 from pathToRoot is a subform. An out-of-range
        /// generation gives ''.
        /// </summary>
        private void eval_op_level(ExpVal resVal, ExpVal val1)
        {
            int gen;
            Task task;
            String result = "";
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            gen = (val1.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                task = getTaskGeneration_(gen);
                result = task.getBrkLevel();
                if (gen != TRIGGER_TASK && task != expTask_ && result.Equals(ConstInterface.BRK_LEVEL_REC_MAIN))
                {
                    if (task.isMainProg())
                    {
                        result = "MP";
                    }
                    else
                    {
                        Task[] tasks = new Task[expTask_.getTaskDepth(false)];
                        expTask_.pathToRoot(tasks, false);
                        if (gen > 0 && tasks[gen - 1].isSubForm())
                        {
                            result = "SUBFORM";
                        }
                    }
                }
            }
            resVal.strVal_ = result;
            resVal.Attr_ = 'A';
        }

        /// <summary>
        /// Main level string of a generation's task; '' when out of range.
        /// </summary>
        private void eval_op_mainlevel(ExpVal resVal, ExpVal val1)
        {
            int gen;
            Task task;
            String val = "";
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            gen = (val1.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                task = getTaskGeneration_(gen);
                val = task.getMainLevel();
            }
            resVal.strVal_ = val;
            resVal.Attr_ = 'A';
        }

        /// <summary>
        /// isFirstRecordCycle of a generation's task; false when out of range.
        /// </summary>
        private void eval_op_IsFirstRecordCycle(ExpVal resVal, ExpVal val1)
        {
            int gen;
            Task task;
            bool val = false;
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'A');
                return;
            }
            gen = (val1.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                task = getTaskGeneration_(gen);
                val = task.isFirstRecordCycle();
            }
            resVal.boolVal_ = val;
            resVal.Attr_ = 'B';
        }

        /// <summary>
        /// Builds a typed value from a field's string form. Strings are kept as is, numbers parsed
        /// by NUM_TYPE (with pic when given), booleans converted through toBoolean. A null string
        /// for a number gives a null mgNumVal_ without setting isNull_. Unknown types become null
        /// and are logged.
        /// </summary>
        private void set_var(ExpVal resVal, char type, String value_Renamed, PIC pic)
        {
            switch (type)
            {
                case 'A':
                case 'O':
                case 'U':
                case 'V':
                    resVal.Attr_ = type;
                    resVal.strVal_ = value_Renamed;
                    break;
                case 'D':
                case 'N':
                case 'T':
                    resVal.Attr_ = type;
                    if (value_Renamed == null)
                    {
                        resVal.mgNumVal_ = null;
                    }
                    else
                    {
                        if (pic == null)
                        {
                            resVal.mgNumVal_ = new NUM_TYPE(value_Renamed, clientManager);
                        }
                        else
                        {
                            resVal.mgNumVal_ = new NUM_TYPE(value_Renamed, pic, clientManager, expTask_.getCompIdx());
                        }
                    }
                    break;
                case 'B':
                case 'L':
                    resVal.Attr_ = 'B';
                    resVal.boolVal_ = DisplayConvertor.toBoolean(value_Renamed);
                    break;
                default:
                    setNull(resVal, type);
                    clientManager.writeErrorToLog("ExpressionEvaluator.set_var() there is no such type : " + type);
                    break;
            }
        }

        /// <summary>
        /// True when the field is null and that is its default (null default or vector type), or
        /// when its current value matches the default, either as the same reference or after
        /// right-trimming both. A missing field gives false.
        /// </summary>
        private void exp_is_default(ExpVal resVal, ExpVal val1)
        {
            resVal.Attr_ = 'B';
            resVal.boolVal_ = false;
            int itm = val1.mgNumVal_.NUM_2_LONG();
            Field arg = expTask_.ctl_itm_2_parent_vee(itm - 1); //base 1 -> base 0
            if (arg == null)
            {
                return;
            }
            if (arg.isNull())
            {
                if (arg.isNullDefault() || arg.getType() == 'V')
                {
                    resVal.boolVal_ = true;
                }
            }

            String val;
            val = arg.getValue(false);
            String defVal = arg.getDefaultValue();
            if (val == defVal || XMLparser.rtrim(val).Equals(XMLparser.rtrim(defVal)))
            {
                resVal.boolVal_ = true;
            }
        }

        /// <summary>
        /// True when the field with this 1-based item number is null. A missing field gives false,
        /// and a null item number gives a null boolean.
        /// </summary>
        private void exp_is_null(ExpVal resVal, ExpVal val1)
        {
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'B');
                return;
            }

            resVal.Attr_ = 'B';
            resVal.boolVal_ = false;
            int itm = val1.mgNumVal_.NUM_2_LONG();
            Field arg = expTask_.ctl_itm_2_parent_vee(itm - 1);//Base 1 -> 0
            if (arg == null)
            {
                return;
            }
            if (arg.isNull())
            {
                resVal.boolVal_ = true;
            }
        }

        /// <summary>
        /// Cursor by number: 1 'auto', 2 and 4 'wait', 3 'hand'. Other numbers change nothing and
        /// return false.
        /// </summary>
        private void eval_op_setcrsr(ExpVal resVal, ExpVal val1)
        {
            bool cursor_set = false;
            NUM_TYPE numVal;
            String crsrNameStr = "auto";

            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'B');
                return;
            }
            numVal = val1.mgNumVal_;
            int arg = numVal.NUM_2_LONG();

            switch (arg)
            {
                case 1:
                    crsrNameStr = "auto";
                    cursor_set = true;
                    break;
                case 2:
                case 4:
                    crsrNameStr = "wait";
                    cursor_set = true;
                    break;
                case 3:
                    crsrNameStr = "hand";
                    cursor_set = true;
                    break;
                default: break;
            }

            if (cursor_set)
            {
                guiManager.gui_win_mouse_set(crsrNameStr);
            }
            resVal.boolVal_ = cursor_set;
            resVal.Attr_ = 'B';
        }

        /// <summary>
        /// 1-based current row of a generation's form; while the current record is in compute, the
        /// destination row is used instead. The main program, a missing task or a generation above
        /// the depth give 0. Values below 0 after adding 1 become 1.
        /// </summary>
        private void eval_op_curr_row(ExpVal resVal, ExpVal val1)
        {
            Task task;
            int gen;
            int currRow = 0;
            if (val1.mgNumVal_ == null)
            {
                setNull(resVal, 'N');
                return;
            }
            gen = (val1.mgNumVal_.NUM_2_LONG());
            if (gen <= expTask_.getTaskDepth(false))
            {
                task = expTask_.getTaskAncestor(gen);
                if (task != null && !task.isMainProg())
                {
                    // if the task is currently being computed we need to check
                    // it's destination row
                    if (task.getDataView().getCurrRec().inCompute())
                    {
                        currRow = task.getForm().getDestinationRow() + 1;
                    }
                    else
                    {
                        currRow = task.getForm().getCurrRow() + 1;
                    }
                }
                if (currRow < 0)
                {
                    currRow = 1;
                }
            }
            constructMagicNum(resVal, currRow);
        }

        /// <summary>
        /// Task path of the last run-time event's task. expTask_ is used instead when there is no
        /// event, no current record, or the current record is in compute.
        /// </summary>
        private void eval_op_prog(ExpVal resVal)
        {
            resVal.Attr_ = 'A';
            RunTimeEvent rtEvent = clientManager.getEventsManager().getLastRtEvent();
            Task execTask;
            if (rtEvent != null && expTask_.getDataView().getCurrRec() != null && !expTask_.getDataView().getCurrRec().inCompute())
            {
                execTask = rtEvent.getTask();
            }
            else
            {
                execTask = expTask_;
            }
            resVal.strVal_ = execTask.queryTaskPath().ToString();
        }

        // In case the arguments include null argumnnts, we build them differntly.

        private void val_call_js_obj(ExpVal[] Exp_params, ExpVal resVal, int opCode)
        {
            // A single argument is both the name and the call text. With more arguments, the first
            // is the name and the rest are serialized by params2String. An empty or null name
            // gives false. 283 returns the call's string as 'U', 284 a boolean.
            String strVal;
            bool isRetVal;

            isRetVal = (Exp_params.Length == 1);
            // These two GUI calls run before the name check, so they happen even when the result
            // is false.
            guiManager.setChangeJSTimestamp();

            guiManager.dipslayImmidiate();

            if (!isRetVal)
            {
                strVal = params2String(Exp_params, 1, (Exp_params.Length - 1));
            }
            else
            {
                strVal = Exp_params[0].strVal_;
            }
            if ((Exp_params[0].isNull_ == false)
            && (Exp_params[0].strVal_ != null)
            && (Exp_params[0].strVal_.Length > 0))
            {
                switch (opCode)
                {
                    case 283:

                        resVal.Attr_ = 'U';
                        if (!isRetVal)
                        {
                            resVal.strVal_ = guiManager.evalUserFunc(Exp_params[0].strVal_, strVal, expTask_.getContextTask());
                        }
                        else
                        {
                            resVal.strVal_ = guiManager.evalUserFunc(strVal, expTask_.getContextTask());
                        }
                        break;
                    case 284:

                        resVal.Attr_ = 'B';
                        if (!isRetVal)
                        {
                            resVal.boolVal_ = guiManager.evalUserObj(Exp_params[0].strVal_, strVal, expTask_.getContextTask());
                        }
                        else
                        {
                            resVal.boolVal_ = guiManager.evalUserObj(strVal, expTask_.getContextTask());
                        }
                        break;
                } //switch
            }
            else
            {
                resVal.Attr_ = 'B';
                resVal.boolVal_ = false;
            }
        }

        /// <summary>
        /// Returns TRIGGER_TASK whenever expTask_ is set, so the value can be passed back as a
        /// generation meaning the current task.
        /// </summary>
        private void eval_op_this(ExpVal resVal)
        {
            Task task = expTask_;
            int val = 0;
            if (task != null)
            {
                val = TRIGGER_TASK;
            }
            constructMagicNum(resVal, val);
        }

        /// <summary>
        /// True when the generation's task mode matches any character of Modes, ignoring case. 'Q'
        /// in Modes is checked as 'E', so Modes 'MQ' matches mode 'E'. An out-of-range generation
        /// or missing task gives false.
        /// </summary>
        private void eval_op_stat(ExpVal resVal, ExpVal Parent, ExpVal Modes)
        {
            int gen;
            bool state = false;
            gen = Parent.mgNumVal_.NUM_2_LONG();
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                Task task = getTaskGeneration_(gen);
                if (task != null)
                {
                    char currMode = task.getMode();
                    for (int mVal = 0; mVal < Modes.strVal_.Length; ++mVal)
                    {
                        char argMode = Modes.strVal_[mVal];
                        if (Char.ToUpper(argMode) == 'Q')
                        {
                            //CurrMode is Query by user.
                            argMode = 'E';
                        }
                        if (Char.ToUpper(argMode) == Char.ToUpper(currMode))
                        {
                            state = true;
                            break;
                        }
                    }
                }
            }
            resVal.Attr_ = 'B';
            resVal.boolVal_ = state;
        }


        /// <summary>
        /// Assigns val to the field with item number num and starts recomputation. A missing field
        /// returns false. Text and blob combinations are converted to the field's type first.
        /// Values of the same family are serialized by type; values of any other type store the
        /// field's default instead. A null val stores the field's null value, or
        /// getMagicDefaultValue() when that is null.
        /// </summary>
        private void eval_op_varset(ExpVal resVal, ExpVal val, ExpVal num)
        {
            resVal.boolVal_ = true;
            resVal.setAttr('B');

            if (num.mgNumVal_ == null)
            {
                return; //as false is the default ret val
            }
            Field field;
            int itm = num.mgNumVal_.NUM_2_LONG();

            field = getField_(itm);
            if (field == null)
            {
                resVal.boolVal_ = false;
                return;
            }

            //if StorageFldAlphaUnicodeOrBlob, then convert operand
            if (StorageFldAlphaUnicodeOrBlob(field.getType(), val.Attr_))
            {
                convertExpVal(val, field.getType());
            }
            string result;
            if (isTheSameType(field.getType(), val.Attr_) || StorageFldAlphaOrUnicode(field.getType(), val.Attr_))
            {
                switch (field.getType())
                {
                    case 'A':
                    case 'U':
                        result = val.strVal_;
                        break;
                    case 'D':
                    case 'N':
                    case 'T':
                        result = val.mgNumVal_.toXMLrecord();
                        break;
                    case 'B':
                    case 'L':
                        result = (val.boolVal_) ? "1" : "0";
                        break;
                    case 'O':
                        result = val.toMgVal();
                        break;
                    // Vector assignment. An 'O' value must validate as a vector, then
                    // Operation.operUpdateVectors adapts it to the field. A null val, an invalid
                    // vector or a failed update falls through to default, which gives a null
                    // result and assigns nothing.
                    case 'V':
                        //it's ok for result not to have a bpm, because it is before dataview set action
                        result = val.toMgVal();
                        if (!val.isNull_)
                        {
                            if (val.Attr_ == 'O' && !VectorType.validate(val))
                            {
                                result = null;
                            }
                            if (result != null)
                            {
                                // The encoding is read once and kept in the field for later vector
                                // operations.
                                if (encoding == null)
                                {
                                    encoding = Environment.getEncoding();
                                }
                                result = Operation.operUpdateVectors(field, result, encoding);
                            }
                            if (result != null)
                            {
                                break;
                            }
                        }
                        goto default;
                    default:
                        setNull(resVal, 'B');
                        return;
                }
            }
            else
            {
                result = field.getDefaultValue();
            }

            if (val.isNull_)
            {
                result = field.getNullValue();
                if (result == null)
                {
                    result = field.getMagicDefaultValue();
                }
            }

            //reset the calc start for recompute
            field.setValueAndStartRcmp(result, val.isNull_, true, false);
            // The display is refreshed after the new value is stored.
            field.updateDisplay();
        }

        /// <summary>
        /// Pattern match with '*' (any run) and '?' (one character). A backslash makes the next
        /// '*', '?' or '\' literal and is otherwise dropped. The mask is first rewritten with
        /// ASTERISK_CHR and QUESTION_CHR. Without a star the whole text is compared. Otherwise the
        /// part before the first star must match the start, each part between stars is found left
        /// to right, and the part after the last star must match the end.
        /// </summary>
        private void eval_op_like(ExpVal source, ExpVal maskOrg, ExpVal resVal)
        {
            int i, j;
            string strSrc = source.strVal_;
            string mask = maskOrg.strVal_;
            int starsCounter = 0;
            int srcLen, mskLen;
            char[] mskArr;
            char cmask;
            bool result = true;

            if (strSrc == null || mask == null)
            {
                setNull(resVal, 'B');
                return;
            }

            srcLen = strSrc.Length;
            mskLen = mask.Length;
            mskArr = new char[mskLen];//newmask

            StringBuilder sb = new StringBuilder(mskLen);
            //build the new mask according to the state of '\\'
            //And than work with the new mask.
            //convert like parameters with / to the ASTERISK_CHR and the QUESTION_CHR
            i = 0;
            j = 0;
            bool wasBackSash = false;
            // Example: the mask 'a\*b*' becomes 'a', '*', 'b', ASTERISK_CHR, with starsCounter 1.
            for (; i < mskLen; ++i)
            {
                cmask = mask[i];
                switch (cmask)
                {
                    case '*':
                        if (wasBackSash)
                        {
                            mskArr[j++] = cmask;
                        }
                        else
                        {
                            mskArr[j++] = ASTERISK_CHR;
                            ++starsCounter;
                        }
                        wasBackSash = false;
                        break;
                    case '?':
                        if (wasBackSash)
                        {
                            mskArr[j++] = cmask;
                        }
                        else
                        {
                            mskArr[j++] = QUESTION_CHR;
                        }
                        wasBackSash = false;
                        break;
                    case '\\':
                        if (wasBackSash)
                        {
                            mskArr[j++] = cmask;
                        }
                        wasBackSash = !wasBackSash;
                        break;
                    default:
                        mskArr[j++] = cmask;
                        wasBackSash = false;
                        break;
                } //switch
            } //for
            mskLen = j;
            mask = arrToStr(mskArr, 0, mskLen);
            //conver the array into string and continu operation.

            j = mask.LastIndexOf(ASTERISK_CHR);
            //if last is not '*'
            if (j == -1)
            {
                // op_like_cmp pads the mask with spaces, so trailing spaces in the source still
                // match: 'AB  ' is like 'AB'.
                result = this.op_like_cmp(strSrc, mask);
            }
            else
            {
                //part till '*'
                i = 0;
                // Matches the fixed prefix one character at a time; running out of source fails
                // it.
                while (mskArr[i] != ASTERISK_CHR && result != false)
                {
                    if (srcLen == 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = (mskArr[i] == QUESTION_CHR || mskArr[i] == strSrc[i]);
                    }
                    ++i;
                    --mskLen;
                    --srcLen;
                } //while
                // Source and mask are cut past the matched prefix, so the mask now starts at the
                // first star.
                strSrc = strSrc.Substring(i);
                mskArr = cutArray(mskArr, i);

                //maskNonAst part
                while (result && starsCounter != 1)
                {
                    //start from behind
                    int alen = 1;
                    int cArrCounter = 0;
                    // Measures the segment after the current star up to the next star; alen
                    // includes the star itself, and cArrCounter is the segment's length.
                    while (alen + i != j)
                    {
                        if (mskArr[alen] == ASTERISK_CHR)
                        {
                            break;
                        }
                        ++alen;
                        ++cArrCounter;
                    }
                    --starsCounter;

                    srcLen = strSrc.Length;
                    // A non-empty segment is searched for anywhere in the remaining source.
                    // op_like_map then cuts the source past the match, so later segments must lie
                    // to its right.
                    if (cArrCounter != 0)//there is something after the *
                    {
                        if (srcLen > 0)
                        {
                            sb.Length = 0;
                            sb.Append(strSrc);
                            result = this.op_like_map(sb, arrToStr(mskArr, 1, cArrCounter + 1),
                            false);
                            strSrc = sb.ToString();

                            if (result)
                            {
                                srcLen = strSrc.Length;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    i += alen;
                    mskArr = cutArray(mskArr, alen);
                } //while 2

                // The final star is dropped, and what remains is the tail that must match the end.
                // When the mask ends with a star the tail is empty, and any remainder is accepted.
                if (mskArr[0] == ASTERISK_CHR)
                {
                    mskArr = cutArray(mskArr, 1); //skip the '*'
                }

                if (result && mskArr.Length > 0)
                {
                    //behind
                    sb.Length = 0;
                    sb.Append(strSrc);
                    result = this.op_like_map(sb, arrToStr(mskArr), true);
                }
            }//else
            resVal.Attr_ = 'B';
            resVal.boolVal_ = result;
        }

        private char[] cutArray(char[] source, int from)
        {
            // Copy of source from index from to the end.
            int newLen = source.Length - from;
            char[] newArr = new char[newLen];

            for (int i = 0; i != newLen; i++)
            {
                newArr[i] = source[from + i];
            }
            return newArr;
        }

        /// <summary>
        /// Current edit value. The last focused control is used, in the context window of the last
        /// event's task when there is one. Its text is read from the GUI, validated against its
        /// picture, converted to its internal form and typed by the control's data type. A user
        /// event whose forceExit matches FORCE_EXIT_RECORD_PRE, or a missing control, gives null.
        /// </summary>
        private void eval_op_editget(ExpVal resVal)
        {
            Control ctrl;
            String val;
            RunTimeEvent rtEvent;
            if ((rtEvent = clientManager.getEventsManager().getLastRtEvent()) != null)
            {
                Event event_Renamed = rtEvent.getUserEvent();
                if (event_Renamed != null && (event_Renamed.forceExit() == FORCE_EXIT_RECORD_PRE))
                {
                    setNull(resVal, ' ');
                    return;
                }
            }
            if (rtEvent != null && rtEvent.getTask() != null && rtEvent.getTask().getContextTask() != null)
            {
                ctrl = clientManager.getLastFocusedControl(rtEvent.getTask().getContextTask().getWinNum());
            }
            else
            {
                ctrl = clientManager.getLastFocusedControl();
            }
            if (ctrl == null)
            {
                setNull(resVal, ' ');
                return;
            }
            val = guiManager.getCtrlVal(ctrl);
            val = this.getValidatedValue(ctrl, ctrl.getValue(), val);
            val = ctrl.getMgValue(val, expTask_.getCompIdx());
            set_var(resVal, ctrl.getDataType(), val, null);
        }

        /// <summary>
        /// Writes val1 into the last focused control and returns true; a missing control or an
        /// unsupported type gives false. Booleans are written as 'True' or 'False' through string
        /// concatenation, and numbers are formatted with the control's picture.
        /// </summary>
        private void eval_op_editset(ExpVal val1, ExpVal resVal)
        {
            Control ctrl;
            String setVal;
            String argVal;

            RunTimeEvent rtEvent = clientManager.getEventsManager().getLastRtEvent();
            String brkKey = (rtEvent != null && rtEvent.getTask() != null ? rtEvent.getTask().getBrkLevel() : "");

            resVal.Attr_ = 'B';
            if (rtEvent != null && rtEvent.getTask() != null && rtEvent.getTask().getContextTask() != null)
            {
                ctrl = clientManager.getLastFocusedControl(rtEvent.getTask().getContextTask().getWinNum());
            }
            else
            {
                ctrl = clientManager.getLastFocusedControl();
            }

            if (ctrl == null)
            {
                resVal.boolVal_ = false;
                return;
            }

            switch (val1.Attr_)
            {
                case 'A':
                case 'U':
                    argVal = val1.strVal_;
                    break;
                case 'L':
                case 'B':
                    argVal = "" + val1.boolVal_;
                    break;
                case 'N':
                case 'D':
                case 'T':
                    NUM_TYPE n = val1.mgNumVal_;
                    argVal = n.toDisplayValue(ctrl.getPIC());
                    break;
                default:
                    clientManager.writeErrorToLog("ExpressionEvaluator.eval_op_editset() there is no such type of variable");
                    resVal.boolVal_ = false;
                    return;
            }
            /*
            * the validation will happen only if there is a control with 'CV' marks
            */
            if (brkKey.StartsWith("CV") || brkKey.StartsWith("CS"))
            {
                // validCtrlValue takes the value for break levels starting with 'CV' or 'CS';
                // otherwise the value is validated here and written directly.
                clientManager.getEventsManager().validCtrlValue(argVal, ctrl, true);
            }
            else
            {
                setVal = this.getValidatedValue(ctrl, ctrl.getValue(), argVal);
                guiManager.setCtrlVal(ctrl, setVal);
            }
            resVal.boolVal_ = true;
        }



        /// <summary>
        /// Same type, or same family: 'D'/'N'/'T', 'B'/'L', 'A'/'M', or 'O'/'V'. 'U' matches only
        /// 'U'.
        /// </summary>
        protected internal static bool isTheSameType(char type1, char type2)
        {
            if (type1 == type2
             || (ExpressionEvaluator.isTypeNumeric(type1) && ExpressionEvaluator.isTypeNumeric(type2))
             || (ExpressionEvaluator.isTypeLogical(type1) && ExpressionEvaluator.isTypeLogical(type2))
             || (ExpressionEvaluator.isTypeAlpha(type1) && ExpressionEvaluator.isTypeAlpha(type2))
             || (ExpressionEvaluator.isTypeBlob(type1) && ExpressionEvaluator.isTypeBlob(type2)))
                return true;
            else return false;
        }


        private static bool isTypeBlob(char type)
        {
            return type == 'O' || type == 'V'; //vector added
        }


        private static bool isTypeAlpha(char type)
        {
            return type == 'A' || type == 'M';
        }


        private static bool isTypeNumeric(char type)
        {
            return type == 'D' || type == 'N' || type == 'T';
        }

        private static bool isTypeLogical(char type)
        {
            return type == 'B' || type == 'L';
        }

        protected internal static bool StorageFldAlphaOrUnicode(char type)
        {
            return ((type == 'A') || (type == 'U'));
        }

        protected internal static bool StorageFldAlphaOrUnicode(char type1, char type2)
        {
            return StorageFldAlphaOrUnicode(type1) && StorageFldAlphaOrUnicode(type2);
        }

        /// <summary>
        /// True for a pair of 'A'/'U' types, or for a pair where one side is 'O' and the other is
        /// 'A' or 'U'. Every other pair, including 'V' with text, is false.
        /// </summary>
        protected bool StorageFldAlphaUnicodeOrBlob(char type1, char type2)
        {
            bool type1StorageFldAlphaOrUnicode = ExpressionEvaluator.StorageFldAlphaOrUnicode(type1);
            bool type2StorageFldAlphaOrUnicode = ExpressionEvaluator.StorageFldAlphaOrUnicode(type2);

            if (type1StorageFldAlphaOrUnicode)
            {
                if (type2StorageFldAlphaOrUnicode)
                {
                    return true;
                }
            }
            bool type1Blob = (type1 == 'O');
            bool type2Blob = (type2 == 'O');

            if (!type1StorageFldAlphaOrUnicode || !type2Blob)
            {
                if (type2StorageFldAlphaOrUnicode)
                {
                    return type1Blob;
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the control's picture validation on newVal. On failure it returns the current
        /// field's default, or the cell default for a vector field, instead of the input.
        /// </summary>
        private String getValidatedValue(Control ctrl, String oldValue, String newVal)
        {
            String newValidValue;
            ValidationDetails vd = ctrl.buildCopyPicture(oldValue, newVal);
            vd.evaluate();
            if (vd.validationFailed())
            {
                Field currField = expTask_.getCurrField();
                if (currField.getType() == 'V')
                {
                    newValidValue = currField.getCellDefualtValue();
                }
                else
                {
                    newValidValue = currField.getDefaultValue();
                }
            }
            else
            {
                newValidValue = vd.getDispValue();
            }
            return newValidValue;
        }

        private String arrToStr(char[] arr)
        {
            return arrToStr(arr, 0, arr.Length);
        }

        private String arrToStr(char[] arr, int from, int to)
        {
            // Characters from index from up to, but not including, to.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(to - from);
            for (; from < to; ++from)
            {
                sb.Append(arr[from]);
            }
            return sb.ToString();
        }

        /**
        * op_like_cmp with isStrLonger always true. used only in last case in
        * the parent.
        */

        private bool op_like_cmp(String Source, String MaskOrg)
        {
            // Positional match where QUESTION_CHR matches any character. A source shorter than the
            // mask fails; a longer one is compared with the mask padded with spaces, so ('AB  ',
            // 'AB') is true and ('ABC', 'AB') is false.
            bool result = true;
            string NewMask = MaskOrg;
            int srcLen = Source.Length;
            int mskOrgLen = MaskOrg.Length;

            if (srcLen < mskOrgLen)
            {
                result = false;
            }
            else if (srcLen > mskOrgLen)
            {
                NewMask = MaskOrg;
            }
            while (NewMask.Length < srcLen)
            {
                NewMask = NewMask + " ";
            }

            for (int i = 0; i < srcLen && result != false; ++i)
            {
                result = (NewMask[i] == ExpressionEvaluator.QUESTION_CHR || NewMask[i] == Source[i]);
            } //for
            return result;
        }

        /// <summary>
        /// With end false, finds the first position where Mask matches and replaces Source with the
        /// text after the match: 'XXABYY' with 'AB' matches at 2 and leaves 'YY'. With end true,
        /// succeeds when some suffix of Source equals Mask followed only by spaces.
        /// </summary>
        private bool op_like_map(System.Text.StringBuilder Source, String Mask, bool end)
        {
            int i, j;
            bool result = false;
            String s;
            s = Source.ToString();

            i = j = 0;

            //for start with all the lenght of the string -> memcpy it to buffer[len-...]
            for (j = 0; j < Source.Length && result == false; ++j)
            {
                result = true;
                if (end)
                {
                    result = this.op_like_cmp(s.Substring(j), Mask);
                }
                else
                {
                    i = 0;
                    for (; i < Mask.Length && result != false; ++i)
                    {
                        result = (Mask[i] == ExpressionEvaluator.QUESTION_CHR || Mask[i] == s[j + i]);
                    } //for
                }
            } // for

            if (result)
            {
                Source.Length = 0;
                // For end false, the for loop leaves j one past the match start and i at the mask
                // length, so j + i - 1 points just after the match.
                Source.Append(s.Substring(j + i - 1));
            }
            return result;
        }

        /// <summary>
        /// Control of the last run-time event. Events without a control, and internal events with
        /// codes above 1000 other than 1008, report ''.
        /// </summary>
        private void eval_op_hand_ctrl_name(ExpVal resVal)
        {
            RunTimeEvent runTimeEvent = clientManager.getEventsManager().getLastRtEvent();
            Control ctrl = runTimeEvent.getCtrl();
            String ctrlNameStr;
            if ((ctrl == null) ||
                 ((runTimeEvent.getType() == 'I') &&
                 (runTimeEvent.getInternalCode() > 1000) &&
                 (runTimeEvent.getInternalCode() != 1008)))
            {
                ctrlNameStr = "";
            }
            else
            {
                ctrlNameStr = ctrl.getControlName();
            }
            resVal.strVal_ = ctrlNameStr;
            resVal.Attr_ = 'A';
        }




        /*
        * ~Description: Resuest to loop up a field by its name.
        */
        private void exp_get_var(ExpVal val1, ExpVal resVal)
        {
            // Looks the field up by name in expTask_. The null flag comes from the field before
            // set_var types the value. A missing field gives null with attribute ' '.
            Field fld;
            String fldId;
            fldId = val1.strVal_;

            fld = expTask_.getFieldByName(fldId);
            if (fld == null)
            {
                setNull(resVal, ' ');
                return;
            }
            String val = fld.getValue(true);

            resVal.isNull_ = fld.isNull();
            set_var(resVal, fld.getType(), val, null);
        }



        private void exp_get_indx(ExpVal val1, ExpVal resVal)
        {
            // The index from getIndexOfFieldByName is returned unchanged as a number.
            int indx = expTask_.getIndexOfFieldByName(val1.strVal_);
            constructMagicNum(resVal, indx);
        }
        /// <summary>
        /// Builds a program URL: the server URL, '?APPNAME=' with argument 0, and '&amp;PRGNAME='
        /// with argument 1. Argument 2 (the frame) is skipped. Arguments from 3 onward follow
        /// '&amp;ARGUMENTS=', comma-separated, each as a type tag (-A, -C, -L, -D) and a
        /// URL-printable value. Null arguments are written as 'null'.
        /// </summary>
        private string params2ReqArgs(ExpVal[] Exp_params)
        {
            String nullStr = "null";
            bool convertSuccess = true;
            String resStr;
            String currStr = "";
            StringBuilder mgURL = new StringBuilder();
            StringBuilder serverURL = new StringBuilder("");

            if (Exp_params == null)
            {
                return nullStr;
            }

            serverURL.Append((clientManager.getServer()).getServerURL());

            for (int i = 0; i < Exp_params.Length; i++)
            {
                if (Exp_params[i].isNull_)
                {
                    mgURL.Append(nullStr);
                }
                else if (i == 0)
                {
                    mgURL.Append(serverURL + "?APPNAME=");
                    resStr = Exp_params[i].strVal_;
                    if ((resStr != null) && (resStr.Length > 0))
                    {
                        mgURL.Append(resStr);
                    }
                }
                else if (i == 1)
                {
                    mgURL.Append("&PRGNAME=");
                    resStr = Exp_params[i].strVal_;
                    if ((resStr != null) && (resStr.Length > 0))
                    {
                        mgURL.Append(resStr);
                    }
                }
                else if (i != 2)
                {
                    if (i == 3)
                    {
                        mgURL.Append("&ARGUMENTS=");
                    }
                    else if (i > 3)
                    {
                        mgURL.Append(",");
                    }
                    switch (Exp_params[i].Attr_)
                    {
                        case 'A':
                            if ((Exp_params[i].strVal_ != null) && (Exp_params[i].strVal_.Length > 0))
                            {
                                currStr = Exp_params[i].strVal_;
                                mgURL.Append("-A");
                            }
                            break;
                        case 'U':
                            if ((Exp_params[i].strVal_ != null) &&
                                (Exp_params[i].strVal_.Length > 0))
                            {
                                currStr = Exp_params[i].strVal_;
                                mgURL.Append("-C");
                            }
                            break;
                        case 'B':
                        case 'L':
                            // Booleans are sent as 'T' or 'F', and dates and times as their
                            // integer.
                            currStr = Exp_params[i].boolVal_ ? "T" : "F";
                            mgURL.Append("-L");
                            break;
                        case 'D':
                        case 'T':
                            currStr = "" + Exp_params[i].mgNumVal_.NUM_2_LONG();
                            mgURL.Append("-D");
                            break;
                        case 'O':
                        case 'V':
                            if ((Exp_params[i].strVal_ != null) && (Exp_params[i].strVal_.Length > 0))
                            {
                                currStr = ConstInterface.MG_HYPER_ARGS + BlobType.removeBlobPrefix(
                                            Exp_params[i].strVal_) + ConstInterface.MG_HYPER_ARGS;
                                mgURL.Append("-A");
                            }
                            break;
                        // A picture is fitted to the decimal text. 12.5 has its point at index 2
                        // and 2 characters from it, giving '2.2'; -3.25 gives 'N2.3'; the integer
                        // 42 gives '2'.
                        case 'N':
                            double numvalAsDouble = (Exp_params[i].mgNumVal_.to_double());
                            decimal mgVal = decimal.Parse(numvalAsDouble.ToString(),
                                System.Globalization.NumberStyles.Any);
                            string mgValStr = mgVal.ToString();
                            string formatStr = (System.Math.Sign(mgVal) == -1) ? "N" : "";
                            if (mgValStr != null)
                            {
                                int index = mgValStr.IndexOf('.');
                                if (index != -1)
                                {
                                    int first = index;
                                    int second = mgValStr.Length - index;
                                    formatStr = formatStr + first + "." + second;
                                }
                                else
                                {
                                    formatStr = formatStr + mgValStr.Length;
                                }
                            }
                            PIC pic = new PIC(formatStr, 'N', clientManager, expTask_.getCompIdx());
                            currStr = Exp_params[i].mgNumVal_.to_a(pic);
                            mgURL.Append("-D");
                            break;
                        default:
                            convertSuccess = false;
                            mgURL.Append(nullStr);
                            clientManager.writeErrorToLog("ExpressionEvaluator.params2ReqArgs() " +
                                "there is no such type of Expression");
                            break;
                    } //switch

                    if (convertSuccess)
                    {
                        mgURL.Append(clientManager.getGUIManager().makeURLPrintable(currStr));
                    }
                } // else if
            } //for

            return (mgURL.ToString());
        }

        /// <summary>
        /// Serializes count arguments from startAt as a JavaScript-style list: non-empty strings
        /// quoted, booleans as true/false, dates and times as integers, numbers as doubles, and
        /// nulls and empty strings as null. ('f', 'x', true, 3) from index 1 with count 3 gives
        /// "x",true,3. A comma follows every item except the array's last.
        /// </summary>
        private String params2String(ExpVal[] Exp_params, int startAt, int count)
        {
            String nullStr = "null";
            char attr;
            StringBuilder sb = new StringBuilder();

            if (Exp_params == null)
            {
                return nullStr;
            }
            for (int i = startAt; i < startAt + count; ++i)
            {
                if (Exp_params[i].isNull_)
                {
                    sb.Append(nullStr);
                }
                else
                {
                    attr = Exp_params[i].Attr_;
                    switch (attr)
                    {
                        case 'A':
                        case 'U':
                            if ((Exp_params[i].strVal_ != null) && (Exp_params[i].strVal_.Length > 0))
                            {
                                sb.Append("\"" + Exp_params[i].strVal_ + "\"");
                            }
                            else
                            {
                                sb.Append(nullStr);
                            }
                            break;
                        case 'L':
                        case 'B':
                            sb.Append((Exp_params[i].boolVal_) ? "true" : "false");
                            break;
                        case 'T':
                        case 'D':
                            sb.Append(Exp_params[i].mgNumVal_.NUM_2_LONG());
                            break;
                        case 'N':
                            sb.Append(Exp_params[i].mgNumVal_.to_double());
                            break;
                        default:
                            sb.Append(nullStr);
                            clientManager.writeErrorToLog("ExpressionEvaluator.val_call_js_obj() there is no such type of Expression");
                            break;
                    } //switch
                }
                if (i != Exp_params.Length - 1)
                {
                    sb.Append(',');
                }
            } //for
            return sb.ToString();
        }

        /*
        * ~Name: constructMagicNum
        * ~Description: Create a magic num.
        */

        private void constructMagicNum(ExpVal resVal, int i)
        {
            // An integer result as a new NUM_TYPE with attribute 'N'; the null flag is not
            // touched.
            resVal.mgNumVal_ = new NUM_TYPE(clientManager);
            resVal.mgNumVal_.NUM_4_LONG(i);
            resVal.Attr_ = 'N';
        }

        /*
        * ~Name: getField_
        * ~Description: getField_ function
        */

        private Field getField_(int itm)
        {
            // Item numbers are 1-based. TRIGGER_TASK instead picks the context task's current
            // field, or null when there is no context task.
            Field field = null;
            if (itm != TRIGGER_TASK)
            {
                field = expTask_.ctl_itm_2_parent_vee(itm - 1); //base 1 -> base 0
            }
            else
            {
                //use the current field no matter in which task it is
                //in every task the current field is the one computed
                Task task = expTask_.getContextTask();
                if (task != null)
                {
                    field = task.getCurrField();
                }
            }

            return field;
        }


        /*
        * ~Name: getTaskGeneration_
        * ~Description: 
        */

        private Task getTaskGeneration_(int itm)
        {
            // A generation below the task depth gives the matching ancestor of expTask_.
            // TRIGGER_TASK gives the events manager's current task, or expTask_. Any other value
            // at or above the depth gives null.
            Task task = null;
            if (itm != TRIGGER_TASK && itm < expTask_.getTaskDepth(false))
            {
                task = expTask_.getTaskAncestor(itm);
            }
            else if (itm == TRIGGER_TASK)
            {
                task = clientManager.getEventsManager().getCurrTask();
                if (task == null)
                {
                    task = expTask_;
                }
            }

            return task;
        }

        /// <summary>
        /// Marks resVal null with attribute attr and clears the matching value. Other attributes,
        /// such as ' ', 'O' or 'V', keep their previous value.
        /// </summary>
        protected internal virtual void setNull(ExpVal resVal, char attr)
        {
            resVal.isNull_ = true;
            resVal.Attr_ = attr;
            switch (attr)
            {
                case 'A':
                case 'U':
                    resVal.strVal_ = null;
                    break;
                case 'D':
                case 'N':
                case 'T':
                    resVal.mgNumVal_ = null;
                    break;
                case 'L':
                case 'B':
                    resVal.boolVal_ = false;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Trims spaces: 'B' both ends, 'L' leading only, 'R' trailing only. '  ab  ' with 'L'
        /// gives 'ab  ', all spaces give '', and null or empty input is returned as is.
        /// </summary>
        private String trimStr(String s, char type)
        {
            int start = 0;
            if (s == null || s.Length == 0)
            {
                return s;
            }
            int end = s.Length - 1;
            if (type != 'R')
            {
                while (start < s.Length && s[start] == ' ')
                {
                    ++start;
                } //while
            }
            if (type != 'L')
            {
                while (end >= start && s[end] == ' ')
                {
                    --end;
                } //while
            }
            ++end;
            if (end > start)
            {
                return s.Substring(start, (end) - (start));
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Compares two serialized values, possibly of different types. The null flags must agree.
        /// Two nulls are equal; two non-nulls need non-null strings and are compared by
        /// val_cmp_any. Mismatched null flags, or a null string on a non-null value, give false.
        /// </summary>
        protected internal static bool mgValsEqual(string aVal, bool aIsNull, char aDataType,
            string bVal, bool bIsNull, char bDataType, ClientManager clientManager)
        {
            ExpVal expVal1 = null;
            ExpVal expVal2 = null;
            bool result = false;

            if (aIsNull == bIsNull)
            {
                if (aIsNull || (aVal != null && bVal != null))
                {
                    try
                    {
                        expVal1 = new ExpVal(aDataType, aIsNull, aVal, clientManager);
                        expVal2 = new ExpVal(bDataType, bIsNull, bVal, clientManager);
                        result = val_cmp_any(expVal1, expVal2, true, clientManager) == 0;
                    }
                    catch (NullValueException)
                    {
                        if (expVal1.isNull_ && expVal2.isNull_)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Moves to the control with the trimmed name in the generation's form. For a repeatable
        /// control and a valid 1-based row other than its current line, an internal row-move event
        /// is queued and events run first; if execution stops, false is returned. A subform control
        /// is replaced by its first parkable control. A parkable target is invoked and its result
        /// returned; a non-parkable one returns true only after a queued row move.
        /// </summary>
        private void eval_op_gotoCtrl(ExpVal aCtrlName, ExpVal aRowNum, ExpVal aGeneration, ExpVal retVal)
        {
            Task task = getTaskGeneration_(aGeneration.mgNumVal_.NUM_2_LONG());
            int row = aRowNum.mgNumVal_.NUM_2_LONG();
            string ctrlName = XMLparser.rtrim(aCtrlName.strVal_);
            retVal.setAttr('B');
            retVal.boolVal_ = false;
            Control toCtrl;
            RunTimeEvent rtEvent;
            bool needAccept = false;

            toCtrl = task.getForm().getCtrl(ctrlName);
            if (toCtrl != null)
            {

                if ((row > 0) && (task.getForm().getLastValidRow() >= row - 1) && (toCtrl.isRepeatable()))
                {
                    if ((row - 1) != toCtrl.getLine())
                    {
                        rtEvent = new RunTimeEvent(toCtrl, row - 1, clientManager);
                        rtEvent.setInternal(1003);
                        clientManager.getEventsManager().addToTail(rtEvent);
                        needAccept = true;
                    }
                    // Events are handled even when no row event was queued, so pending events run
                    // before the focus moves.
                    clientManager.getEventsManager().handleEvents();
                    if (clientManager.getEventsManager().stopExecution())
                    {
                        return;
                    }
                }
                guiManager.execJSqueue();
                if (toCtrl.isSubform())
                {
                    Form sfForm = toCtrl.getSubformTask().getForm();
                    try
                    {
                        toCtrl = sfForm.getFirstParkableCtrl();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (toCtrl != null)
                {
                    if (!toCtrl.isParkable())
                    {
                        if (needAccept)
                        {
                            toCtrl.getForm().moveInRow('N');
                            retVal.boolVal_ = true;
                        }
                    }
                    else
                    {
                        retVal.boolVal_ = toCtrl.invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the URL in a new browser window, in the given frame, for the context task's
        /// MGData. An empty URL does nothing, and a frame of '' or a single space means no frame.
        /// </summary>
        private void eval_op_callUrl(string sUrl, string sFrame)
        {
            String local_url = "";
            string frame = "";

            if (sUrl != null && !sUrl.Equals(""))
            {
                local_url = sUrl;
            }

            if (sFrame != null && !sFrame.Equals("") && !sFrame.Equals(" "))
            {
                frame = sFrame;
            }

            if (local_url != "")
            {
                guiManager.openNewBrowserWindowURL(local_url, frame, expTask_.getContextTask().getMGData().getId());
            }
        }

        private void eval_op_callUrlProg(ExpVal[] Exp_params)
        {
            String serverURL = params2ReqArgs(Exp_params);
            // Argument 2 is the frame; params2ReqArgs leaves it out of the URL.
            eval_op_callUrl(serverURL, Exp_params[2].strVal_);
        }

        /// <summary>
        /// Cell type of a vector, returned as NUL plus a letter. It comes from the field when the
        /// value is null and came from a field; otherwise it is parsed from the vector text. Blob
        /// cells ('O', 'V') report 'B', booleans report 'L', and an invalid vector reports a space.
        /// </summary>
        private void eval_op_vecCellAttr(ExpVal vec, ExpVal res)
        {
            char cellAttr = ' ';
            res.Attr_ = 'A';
            res.isNull_ = false;
            if (vec.isNull_ && vec.vectorField != null)
            {
                cellAttr = vec.vectorField.getCellsType();
            }
            else if (VectorType.validate(vec))
            {
                cellAttr = VectorType.getCellsAttr(vec.strVal_);
            }

            if (cellAttr == 'O' || cellAttr == 'V')
            {
                cellAttr = 'B';
            }
            else if (cellAttr == 'B')
            {
                cellAttr = 'L';
            }
            res.strVal_ = "\0" + cellAttr;
        }

        /// <summary>
        /// Cell value by 1-based index. A null index, an index below 1, an invalid vector or a
        /// missing cell gives a null result. The cell type decides the result type, and blob and
        /// vector cells keep their prefix. An unknown cell type throws.
        /// </summary>
        private void eval_op_vecGet(ExpVal vec, ExpVal cell, ExpVal res)
        {
            string cellVal = null;
            if (cell.mgNumVal_ == null || (!VectorType.validate(vec)) || cell.mgNumVal_.NUM_2_LONG() <= 0)
            {
                res.isNull_ = true;
                return;
            }
            char cellsAttr;
            VectorType vt;
            if (vec.vectorField != null)
            {
                cellsAttr = vec.vectorField.getCellsType();
                cellVal = vec.vectorField.getVecCellValue((cell.mgNumVal_.NUM_2_LONG()));
            }
            else
            {
                if (encoding == null)
                {
                    encoding = Environment.getEncoding();
                }
                vt = new VectorType(vec.strVal_, encoding);
                cellVal = vt.getVecCell(cell.mgNumVal_.NUM_2_LONG());
                cellsAttr = vt.getCellsAttr();
            }
            if (cellVal == null)
            {
                res.isNull_ = true;
                return;
            }
            switch (cellsAttr)
            {
                case 'A':
                case 'M':
                    res.setAttr('A');
                    res.strVal_ = cellVal;
                    break;
                case 'U':
                    res.setAttr('U');
                    res.strVal_ = cellVal;
                    break;
                case 'O':
                    res.setAttr('O');
                    res.strVal_ = cellVal;
                    res.includeBlobPrefix = true;
                    break;
                case 'V':
                    res.setAttr('V');
                    res.strVal_ = cellVal;
                    res.includeBlobPrefix = true;
                    break;
                case 'N':
                    res.setAttr('N');
                    res.mgNumVal_ = new NUM_TYPE(cellVal, clientManager);
                    break;
                case 'D':
                    res.setAttr('D');
                    res.mgNumVal_ = new NUM_TYPE(cellVal, clientManager);
                    break;
                case 'T':
                    res.setAttr('T');
                    res.mgNumVal_ = new NUM_TYPE(cellVal, clientManager);
                    break;
                case 'B':
                case 'L':
                    res.setAttr('B');
                    res.boolVal_ = DisplayConvertor.toBoolean(cellVal);
                    break;
                default:
                    throw new System.ApplicationException("in ExpressionEvaluator.eval_op_vecGet unknowen storage type: " + cellsAttr);
            }
        }

        private void eval_op_vecSize(ExpVal vec, ExpVal res)
        {
            // Number of cells of a valid vector, otherwise -1; the result is never null.
            res.setAttr('N');
            res.isNull_ = false;
            res.mgNumVal_ = new NUM_TYPE(clientManager);
            res.mgNumVal_.NUM_4_LONG(-1);
            if (VectorType.validate(vec))
            {
                if (encoding == null)
                {
                    encoding = Environment.getEncoding();
                }
                res.mgNumVal_.NUM_4_LONG((int)(new VectorType(vec.strVal_, encoding).getVecSize()));
            }
        }

        /// <summary>
        /// Sets a cell of the vector field with item number vec. This is allowed when the field's
        /// cells and the new value are both text. It is also allowed when the field is a vector
        /// that is virtual, in a task in mode 'C' or database-modifiable, and the new value is
        /// null, of the cells' family, or text going into blob cells (converted to 'O' first). The
        /// result is setCellVecValue's boolean; anything else gives false.
        /// </summary>
        private void eval_op_vecSet(ExpVal vec, ExpVal cell, ExpVal newVal, ExpVal res)
        {
            Field vecField = null;
            res.setAttr('B');
            res.boolVal_ = false;
            res.isNull_ = false;
            if (vec.mgNumVal_ != null && cell.mgNumVal_ != null)
            {
                try
                {
                    vecField = getField_(vec.mgNumVal_.NUM_2_LONG());
                }
                catch (SystemException)
                {
                    vecField = null;
                }
                if ((vecField != null && StorageFldAlphaOrUnicode(vecField.getCellsType())
                && StorageFldAlphaOrUnicode(newVal.Attr_))
                || vecField != null && (vecField.isVirtual() || vecField.getTask().getMode() == 'C' || (vecField.getDbModifiable()))
                && vecField.getType() == 'V' &&
                (isTheSameType(vecField.getCellsType(), newVal.Attr_) || newVal.isNull_
                || (StorageFldAlphaOrUnicode(newVal.Attr_) && vecField.getCellsType() == 'O')))
                {
                    if (StorageFldAlphaOrUnicode(newVal.Attr_) && vecField.getCellsType() == 'O')
                    {
                        convertExpVal(newVal, 'O');
                    }
                    res.boolVal_ = vecField.setCellVecValue(cell.mgNumVal_.NUM_2_LONG(), newVal.toMgVal(), newVal.isNull_);
                }
            }
        }
        /// <summary>
        /// Counts tokens. Null or blank text gives 0. A null or blank delimiter, or no token found,
        /// gives 1. Otherwise the result is strTokenHelper's count; 'a,,b' with ',' gives 2 because
        /// repeated delimiters are skipped.
        /// </summary>
        private void eval_op_strTokenCnt(ExpVal sourceString, ExpVal delimiter, ExpVal resVal)
        {
            resVal.Attr_ = 'N';
            resVal.mgNumVal_ = new NUM_TYPE(clientManager);

            int ret = 0;
            if ((!sourceString.isNull_) && (sourceString.strVal_ != null) && (sourceString.strVal_.Trim().Length != 0))
            {
                if ((delimiter.isNull_) || (delimiter.strVal_.Trim().Length == 0))
                {
                    ret = 1;
                }
                else
                {
                    int count = strTokenHelper(sourceString.strVal_, delimiter.strVal_, null);
                    if (count == 0)
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = count;
                    }
                }
            }
            resVal.mgNumVal_.NUM_4_LONG(ret);
        }

        /// <summary>
        /// 1-based index of the token in the text; 0 when it is absent or when the text or token is
        /// blank. With a blank delimiter, the whole text must equal the token to give 1.
        /// </summary>
        private void eval_op_strTokenIdx(ExpVal sourceString, ExpVal token, ExpVal delimiter, ExpVal resVal)
        {
            resVal.Attr_ = 'N';
            resVal.mgNumVal_ = new NUM_TYPE(clientManager);
            int ret = 0;
            if ((!sourceString.isNull_) && (sourceString.strVal_ != null) && (!token.isNull_)
                && (token.strVal_ != null) && (sourceString.strVal_.Trim().Length != 0)
                && (token.strVal_.Trim().Length != 0))
            {
                if ((!delimiter.isNull_) && (delimiter.strVal_.Trim().Length != 0))
                {
                    ret = strTokenHelper(sourceString.strVal_, delimiter.strVal_, token.strVal_);
                }
                else
                {
                    if (sourceString.strVal_.Equals(token.strVal_))
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = 0;
                    }
                }
            }
            resVal.mgNumVal_.NUM_4_LONG(ret);
        }

        /// <summary>
        /// Trims the text and delimiter, skips delimiters before and between tokens, and counts
        /// tokens until none remain. With a token given, it stops at the first equal one and
        /// returns its position, or 0 if none matches: ('a,b,c', ',', 'b') gives 2. Both callers
        /// check that the delimiter is non-blank before calling.
        /// </summary>
        private int strTokenHelper(String source, String delimiter, String token)
        {
            int result = 0;
            String del = delimiter.Trim();
            String dataStr = source.Trim();
            String tokenStr = token != null ? token.Trim() : null;
            int delLength = del.Length;
            //skip dels in the beginning
            while (dataStr.StartsWith(del))
            {
                dataStr = dataStr.Substring(delLength);
            }
            bool tokenWasSpecified = !(tokenStr == null);
            bool found = false;
            String extToken = getFirstToken(dataStr, del);
            while (extToken.Length > 0)
            {
                ++result;
                if (tokenWasSpecified && tokenStr.Equals(extToken))
                {
                    found = true;
                    break;
                }
                dataStr = dataStr.Substring(extToken.Length);
                //skip dels
                while (dataStr.StartsWith(del))
                {
                    dataStr = dataStr.Substring(delLength);
                }
                extToken = getFirstToken(dataStr, del);
            }
            return (tokenWasSpecified && !found ? 0 : result);
        }

        /// <summary>
        /// Text before the first delimiter, or all of data when there is none.
        /// </summary>
        private String getFirstToken(String data, String del)
        {
            int index = data.IndexOf(del);
            if (index < 0)
            {
                return data;
            }
            return data.Substring(0, index);
        }

        /// <summary>
        /// Selects text in the current text control of a task at level 'C'. A negative length
        /// selects backwards: start 5 with length -3 becomes start 2, length 3. The length is cut
        /// at the end of the text and returned; 0 means nothing was marked.
        /// </summary>
        private void eval_op_markText(ExpVal startPosVal, ExpVal lenVal, ExpVal res)
        {
            Control ctrl = clientManager.getCurrCtrl();
            res.setAttr('N');
            res.isNull_ = false;
            res.mgNumVal_ = new NUM_TYPE(clientManager);
            if (startPosVal.isNull_ || lenVal.isNull_)
            {
                return;
            }
            int startPos = startPosVal.mgNumVal_.NUM_2_LONG();
            int len = lenVal.mgNumVal_.NUM_2_LONG();
            if (len < 0)
            {
                startPos += len;
                len = -len;
            }
            if (ctrl != null && startPos > 0 && len != 0 && ctrl.getType() == 'T' &&
                ctrl.getTask().getLevel() == 'C')
            {
                String txt = guiManager.getCtrlVal(ctrl);
                int txtLen = txt.Length;
                if (startPos <= txtLen)
                {
                    if (startPos + len - 1 > txtLen)
                    {
                        len = txtLen - startPos + 1;
                    }
                    guiManager.markText(ctrl, (startPos - 1), len);
                    res.mgNumVal_.NUM_4_LONG(len);
                }
            }
        }

        /// <summary>
        /// Replaces the marked text when the current control is a parkable, modifiable text
        /// control; otherwise the result is false.
        /// </summary>
        private void eval_op_markedTextSet(ExpVal strToSet, ExpVal res)
        {
            Control ctrl = clientManager.getCurrCtrl();
            string str = strToSet.strVal_;
            res.setAttr('B');
            res.isNull_ = false;
            res.boolVal_ = false;
            if (strToSet.isNull_ || str == null)
            {
                return;
            }
            if (ctrl != null && ctrl.getType() == 'T' &&
                ctrl.getTask().getLevel() == 'C' && ctrl.isParkable() && ctrl.isModifiable())
            {
				res.boolVal_ = guiManager.markedTextSet(ctrl, str);
            }
        }

        /// <summary>
        /// Marked text of the current text control; no text or empty text gives a null 'A'.
        /// </summary>
        private void eval_op_markedTextGet(ExpVal res)
        {
            Control ctrl = clientManager.getCurrCtrl();
            res.setAttr('A');
            res.isNull_ = true;
            res.strVal_ = null;
            if (ctrl != null && ctrl.getType() == 'T' &&
                ctrl.getTask().getLevel() == 'C')
            {
                res.strVal_ = guiManager.markedTextGet(ctrl);
                if (res.strVal_ != null && res.strVal_.Length > 0)
                {
                    res.isNull_ = false;
                }
                else
                {
                    res.strVal_ = null;
                }
            }
        }

        /// <summary>
        /// Caret position of the current text control, or 0 when there is none.
        /// </summary>
        private void eval_op_caretPosGet(ExpVal res)
        {
            Control ctrl = clientManager.getCurrCtrl();
            res.setAttr('N');
            res.isNull_ = false;
            res.mgNumVal_ = new NUM_TYPE(clientManager);
            if (ctrl != null && ctrl.getType() == 'T' &&
                ctrl.getTask().getLevel() == 'C')
            {
				res.mgNumVal_.NUM_4_LONG(guiManager.caretPosGet(ctrl));
            }
        }

        /// <summary>
        /// Runs a user-defined function through the first handler that EventHandlerPosition returns
        /// for an 'F' event named funcName. When the arguments match, the handler task's context
        /// task is set to the temporary event's task for the run. The function's return expression
        /// is evaluated with expectedType, and the previous context is restored. Otherwise, or
        /// without a return expression, the result is a null value of expectedType.
        /// </summary>
        private void eval_op_ExecUserDefinedFunc(String funcName, ExpVal[] Exp_params, out ExpVal resVal, char expectedType)
        {
            EventHandlerPosition eventHandlerPosition = new EventHandlerPosition(clientManager);
            RunTimeEvent tmpRtEvent = new RunTimeEvent(expTask_);
            EventHandler eventHandler = null;
            bool argsMatch = true;
            Task currContext = null;
            resVal = new ExpVal(expectedType, true, (string)null, clientManager);

            tmpRtEvent.setType('F');
            tmpRtEvent.setUserDefinedFuncName(funcName);
            eventHandlerPosition.init(tmpRtEvent);

            eventHandler = eventHandlerPosition.getNext();
            if (eventHandler != null)
            {
                argsMatch = eventHandler.argsMatch(Exp_params);
            }
            else
            {
                argsMatch = false;
            }

            if (argsMatch)
            {
                currContext = eventHandler.getTask().getContextTask();
                eventHandler.getTask().setContextTask(tmpRtEvent.getTask());
                ArgumentsList argList = new ArgumentsList(Exp_params, clientManager);
                tmpRtEvent.setArgList(argList);
                eventHandler.execute(tmpRtEvent);

                Expression expression = eventHandler.getTask().getExpById(eventHandler.getEvent().getUserDefinedFuncRetExp());
				if (expression != null)
				{
					resVal = expression.evaluate(expectedType);
				}
                eventHandler.getTask().setContextTask(currContext);
            }
        }

        /// <summary>
        /// Adds each non-null value/format pair whose format is text to the clipboard, formatted
        /// with mg2disp. A trailing unpaired value is ignored, and the result is always true.
        /// </summary>
        private bool eval_op_clipAdd(ExpVal[] vals)
        {
            for (int i = 0; i < vals.Length - 1; i = i + 2)
            {
                if ((!vals[i].isNull_) && (!vals[i + 1].isNull_))
                {
                    if ((vals[i + 1].attr() == 'A') || (vals[i + 1].attr() == 'U'))
                    {
                        string mgVal = vals[i].toMgVal();
                        string value;
                        PIC format = new PIC(vals[i + 1].strVal_, vals[i].attr(), clientManager, expTask_.getCompIdx());
                        value = displayConvertor.mg2disp(mgVal, null, format, false, expTask_.getCompIdx());
                        guiManager.clipboardAdd(value);
                    } // if attr == 'A' || attr == 'U'
                } // if !isNull
            } // for
            return true;
        }

        /// <summary>
        /// Public name of a generation's task when it is a program other than the main program;
        /// otherwise the text 'NULL'.
        /// </summary>
        private void eval_op_publicName(ExpVal resVal, ExpVal Parent)
        {
            String val = "NULL";
            int gen;
            Task task;
            gen = (Parent.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                task = getTaskGeneration_(gen);
                if (task != null && task.isProgram() && !task.isMainProg())
                {
                    val = task.getPublicName();
                }
            }
            resVal.Attr_ = 'A';
            resVal.strVal_ = val;
        }

        /// <summary>
        /// External task id of a generation's task, or the text 'NULL' when the generation is out
        /// of range or has no task.
        /// </summary>
        private void eval_op_taskId(ExpVal resVal, ExpVal Parent)
        {
            String val = "NULL";
            int gen;
            Task task;
            gen = (Parent.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                task = getTaskGeneration_(gen);
                if (task != null)
                {
                    val = task.getExternalTaskId();
                }
            }
            resVal.Attr_ = 'A';
            resVal.strVal_ = val;
        }

        /// <summary>
        /// Size of the data view when the task has a main table, one less while the current
        /// record's mode is 'i'; otherwise 0.
        /// </summary>
        private void eval_op_dbviewsize(ExpVal resVal, ExpVal Parent)
        {
            int val = 0;
            int gen;
            Task task;
            gen = (Parent.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                task = getTaskGeneration_(gen);
                if (task != null && task.getDataView().hasMainTable())
                {
                    val = task.getDataView().getSize();
                    if (task.getDataView().getCurrRec().getMode() == 'i')
                    {
                        val--;
                    }
                }
            }
            constructMagicNum(resVal, val);
        }

        /// <summary>
        /// 1-based current record index when task property 446 is set and the current record's mode
        /// is not 'i'; otherwise 0.
        /// </summary>
        private void eval_op_dbviewrowidx(ExpVal resVal, ExpVal Parent)
        {
            int val = 0;
            int gen;
            Task task;
            gen = (Parent.mgNumVal_.NUM_2_LONG());
            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                task = getTaskGeneration_(gen);
                if (task != null && task.checkProp(446, false) &&
                    task.getDataView().getCurrRec().getMode() != 'i')
                {
                    val = task.getDataView().getCurrRecIdx() + 1;
                }
            }
            constructMagicNum(resVal, val);
        }

        private int GetParamIdxByPlaceHolder(String TemplateStr, int Offset, int Len, int nExp_params)
        {
            bool ParamIsNumeric = true;
            int ParamIndex = 1;
            Offset++;
            Len -= 2; //ignor the '<' and the '>' chars

            //Verify checking that the place holder contains a representation of 
            //a numaric value
            for (int i = Offset; ((i < (Offset + Len)) && (ParamIsNumeric != false)); i++)
            {

                if (!utilStrByteMode_.isDigit(TemplateStr[i]))
                {
                    ParamIsNumeric = false;
                }
            }

            if (ParamIsNumeric)
            {
                String ParamIndexData = TemplateStr.Substring(Offset, Len);
                ParamIndex = a_2_long(ParamIndexData, Len);

                // If the value not equal or grater then zero, set to the definute param choise.
                if ((ParamIndex < 1) || (ParamIndex > (nExp_params - 1L)))
                {
                    //Set to default param and not zero bass operation
                    ParamIndex = 1;
                }
                else
                {
                    // Set to user param - set to zero bass operation 
                    ParamIndex++;
                }
            }
            return ParamIndex;
        }

        /// <summary>
        /// For an argument (ParamIndex above 1), narrows the segment to the argument's text without
        /// leading and trailing spaces: '  ab ' gives Offset 2 and Len 2, and all spaces give Len
        /// 0. The template index 1 is left unchanged.
        /// </summary>
        private void GetSubStringInfoFromParam(SUBSTRING_INFO SubStringInfo, ExpVal[] Exp_params)
        {
            int ParamIndex = SubStringInfo.ParamIndex;
            int StrLen;
            int Whitespace = 0;
            int TruncLeftEnd = 0;
            if (ParamIndex > 1)
            {
                SubStringInfo.SetData(ParamIndex, 0, 0);
                StrLen = Exp_params[ParamIndex - 1].strVal_.Length;
                for (int i = 0;
                     ((i < StrLen) && (Exp_params[ParamIndex - 1].strVal_[i].Equals(' ') != false));
                     i++)
                {
                    TruncLeftEnd++;
                }
                if (TruncLeftEnd < StrLen)
                {
                    for (int i = StrLen - 1;
                    ((i > 0) && ((Exp_params[ParamIndex - 1].strVal_[i].Equals(' ')) != false));
                    i--)
                    {
                        Whitespace++;
                    }
                }
                SubStringInfo.Offset = TruncLeftEnd;
                SubStringInfo.Len = StrLen - TruncLeftEnd - Whitespace;
            }
        }

        /// <summary>
        /// Finds the next output segment of the template, starting at StrBuildInfo's offset, and
        /// stores it in SubStringInfo; returns false once the template is used up. Plain text runs
        /// up to the next '@', and a segment starting at '@' is a placeholder up to the closing
        /// '@'. For 'x@2@y' the calls yield 'x', argument 2, then 'y'. A backslash before '@' is
        /// left out, and that '@' is copied literally.
        /// </summary>
        private bool GetNextSubString(SUBSTRING_INFO SubStringInfo, STRBUILDER_INFO StrBuildInfo, String Str, int StrLen, ExpVal[] Exp_params, int nExp_params)
        {
            bool StrFound = false,
            ParamFound = false;
            int AtIndex = 0,
            AtCharOffset = 0,
            ParamIndex = 1;
            int Offset = 0,
            Len = 0;
            bool IsAt = false,
            WasAt = false,
            WasEscAt = false,
            KeepWithWhitespace = false;
            String sr;
            SUBSTRING_INFO NewSubStrInfo;
            int FromOffset = StrBuildInfo.GetFromOffset(); /* Begin of search offset. */
            int CurrOffset = 0;

            if (FromOffset < StrLen)
            {
                //There is an @ at the offest position        
                IsAt = Str[FromOffset].Equals('@');
                // After an escaped '@', the flag makes this '@' plain text rather than the start
                // of a placeholder.
                KeepWithWhitespace = (StrBuildInfo.GetIgnorFirstAtSign() == true)
                    ? false
                    : IsAt;
                AtCharOffset = (IsAt) ? 1 : 0;
                String SubStrBuffer = Str.Substring(FromOffset + AtCharOffset, StrLen - FromOffset - AtCharOffset);

                sr = strstr(SubStrBuffer, "@");

                if (sr == null)
                { //There is no substitute string place holder (@) 
                    //So this is the part of the string that has to be printed unchanges.
                    sr = Str.Substring(StrLen, 0);
                    StrFound = true;
                }
                if (sr != null)
                {
                    AtIndex = Str.Length - sr.Length;
                    WasEscAt = Str[AtIndex - 1].Equals('\\');
                    WasAt = KeepWithWhitespace && (!StrFound);
                    // For a placeholder, Offset spans from the opening '@' through the closing
                    // one.
                    Offset = (AtIndex - FromOffset) + (WasAt ? 1 : 0);
                    if ((Offset > 0) && (WasAt == false) && (WasEscAt != false))
                    {
                        //There is a espace backslash strict behind the '@' character.
                        Offset--; // Point to the espacing backslash
                        StrBuildInfo.SetIgnorFirstAtSign(true);
                    }
                    else
                    {
                        StrBuildInfo.SetIgnorFirstAtSign(false);
                    }
                    Len = Offset;

                    CurrOffset = FromOffset;// Start at this offset
                    if (WasAt != false)
                    {
                        ParamIndex = GetParamIdxByPlaceHolder(Str, FromOffset, Len, nExp_params);
                        NewSubStrInfo = new SUBSTRING_INFO(ParamIndex, FromOffset, Len);
                        GetSubStringInfoFromParam(NewSubStrInfo, Exp_params);
                        Len = NewSubStrInfo.Len;
                        CurrOffset = NewSubStrInfo.Offset;
                    }
                    SubStringInfo.SetData(ParamIndex, CurrOffset, Len);
                    ParamFound = true;
                    // The next search starts at the '@' that ended plain text, since it opens the
                    // next placeholder, or just past the closing '@' of a placeholder.
                    StrBuildInfo.SetFromOffset(AtIndex + ((WasAt != false) ? 1 : 0));
                }
            }
            return ParamFound;
        }

        /// <summary>
        /// Collects all segments of the template into SubStringInfoVec and returns their total
        /// length, which becomes the builder's capacity. Each pass, including the final
        /// unsuccessful one, uses one slot of the fixed 250-entry array.
        /// </summary>
        private int InitSubStringInfoData(SUBSTRING_INFO_VEC SubStringInfoVec, String Str, int StrLen, ExpVal[] Exp_params, int nExp_params)
        {
            int Len = 0;
            bool HasNextSubString = true;

            STRBUILDER_INFO StrBuildInfo = new STRBUILDER_INFO();

            SubStringInfoVec.UsedLen = 0;
            while (HasNextSubString)
            {
                // Start forming of Substitute string array
                SUBSTRING_INFO SubStrInfo = new SUBSTRING_INFO(0, 0, 0);
                SubStringInfoVec.SubStringInfo[SubStringInfoVec.UsedLen] = SubStrInfo;
                HasNextSubString = GetNextSubString(SubStrInfo, StrBuildInfo, Str,
                                       StrLen, Exp_params, nExp_params);
                if (HasNextSubString)
                {
                    Len += SubStringInfoVec.SubStringInfo[SubStringInfoVec.UsedLen].Len;
                    SubStringInfoVec.UsedLen++;
                }
            }
            return Len;
        }

        /*
        * ~Name: eval_op_StrBuild
        * ~Description: Builds op from strong expression.
        */

        private void eval_op_StrBuild(ExpVal[] Exp_params, int nExp_params, ExpVal resVal)
        {
            // Any parameter with a null string makes the result null with the template's
            // attribute. Otherwise the segments are appended in order from their source strings;
            // the result is 'U', and '' when the total length is 0.
            SUBSTRING_INFO_VEC SubStringInfoVec = new SUBSTRING_INFO_VEC();
            SUBSTRING_INFO NextSubString;
            bool Found = false;
            ExpVal CurrentParam = Exp_params[0];
            char TmpAttr = CurrentParam.Attr_;
            ExpVal Param;
            int Len = 0;
            StringBuilder sb;

            for (int i = 0; ((i < nExp_params) && (Found == false)); i++)
            {
                Param = Exp_params[i];
                if (Param.strVal_ == null)
                {
                    Found = true;
                }
            }
            if (Found != false)
            {
                //At least one param == NULL
                setNull(resVal, TmpAttr);
                return;
            }
            Len = InitSubStringInfoData(SubStringInfoVec, CurrentParam.strVal_, CurrentParam.strVal_.Length, Exp_params, nExp_params);
            sb = new StringBuilder(Len);
            // Loop all data ad print string in the requested form
            for (int i = 0; i < SubStringInfoVec.UsedLen; i++)
            {
                NextSubString = SubStringInfoVec.SubStringInfo[i];
                Param = Exp_params[NextSubString.ParamIndex - 1];
                // Each segment is a slice of the template or of an argument, selected by
                // ParamIndex - 1.
                sb.Append(Param.strVal_, NextSubString.Offset, NextSubString.Len);
            }
            resVal.isNull_ = false;
            resVal.Attr_ = 'U'; //Unicode
            if (Len == 0)
            { // It's actually not a NULL_C 
                resVal.strVal_ = "";
                return;
            }
            resVal.strVal_ = sb.ToString();
        }


        /// <summary>
        /// Adapts a value between text and blob forms only. When 'A' or 'U' is expected, an 'O'
        /// value loses its blob prefix and, for binary content, everything from the first NUL; a
        /// 'V' value loses its prefix; both take the expected attribute. When 'O' or 'V' is
        /// expected, text gets a default prefix with ANSI content type for 'A' and Unicode
        /// otherwise. Other combinations are left as they are.
        /// </summary>
        private static void convertExpVal(ExpVal val, char expectedType)
        {
            char contentType;

            if (StorageFldAlphaOrUnicode(expectedType))
            {
                if (val.Attr_ == 'O')
                {
                    if (val.includeBlobPrefix)
                    {
                        contentType = BlobType.getContentType(val.strVal_);
                        val.strVal_ = BlobType.removeBlobPrefix(val.strVal_);
                        val.includeBlobPrefix = false;
                        if (contentType == BlobType.CONTENT_TYPE_BINARY)
                        {
                            int i = val.strVal_.IndexOf('\0');
                            if (i != -1)
                                val.strVal_ = val.strVal_.Substring(0, i);
                        }
                    }
                    val.Attr_ = expectedType;
                    return;
                }
                else if (val.Attr_ == 'V')
                {
                    if (val.includeBlobPrefix)
                    {
                        val.strVal_ = BlobType.removeBlobPrefix(val.strVal_);
                        val.includeBlobPrefix = false;
                    }
                    val.Attr_ = expectedType;
                    return;
                }
            }
            else if (expectedType == 'O' || expectedType == 'V')
            {
                if (StorageFldAlphaOrUnicode(val.Attr_))
                {
                    val.strVal_ = BlobType.addDefaultBlobPrefix(val.strVal_);
                    if (val.Attr_ == 'A')
                    {
                        contentType = BlobType.CONTENT_TYPE_ANSI;
                    }
                    else
                    {
                        contentType = BlobType.CONTENT_TYPE_UNICODE;
                    }
                    val.strVal_ = BlobType.setContentType(val.strVal_, contentType);
                    val.includeBlobPrefix = true;
                    val.Attr_ = expectedType;
                }
            }
        }

        /// <summary>
        /// 'M' for the main program, 'R' for any other task, and ' ' when the generation resolves
        /// to no task. An out-of-range generation leaves the string unset.
        /// </summary>
        private void eval_op_taskType(ExpVal resVal, ExpVal Parent)
        {
            int gen;
            gen = (Parent.mgNumVal_.NUM_2_LONG());

            if ((gen >= 0 && gen < expTask_.getTaskDepth(false)) || gen == TRIGGER_TASK)
            {
                Task task = getTaskGeneration_(gen);
                if (task != null)
                {
                    if (task.isMainProg())
                    {
                        resVal.strVal_ = "M";
                    }
                    else
                    {
                        resVal.strVal_ = "R";
                    }
                }
                else
                {
                    resVal.strVal_ = " ";
                }
            }
            resVal.Attr_ = 'A';
        }

        /* locals */

        private class SUBSTRING_INFO_VEC
        {
            /// <summary>
            /// Segments in output order; UsedLen counts the filled entries.
            /// </summary>
            public SUBSTRING_INFO[] SubStringInfo;
            public int UsedLen;
            public SUBSTRING_INFO_VEC()
            {
                // Fixed capacity of 250 segments.
                SubStringInfo = new SUBSTRING_INFO [250];
                UsedLen = 0;
            }
        }

        private class SUBSTRING_INFO
        {
            /// <summary>
            /// 1-based index into the parameter list, where 1 is the template and higher values are
            /// the arguments; Offset and Len select a slice of that string.
            /// </summary>
            public int ParamIndex;
            public int Offset;
            public int Len;
            public SUBSTRING_INFO(int SetParamIndex, int SetOffset, int SetLen)
            {
                SetData(SetParamIndex, SetOffset, SetLen);
            }
            public void SetData(int SetParamIndex, int SetOffset, int SetLen)
            {
                ParamIndex = SetParamIndex;
                Offset = SetOffset;
                Len = SetLen;
            }
        }

        private class STRBUILDER_INFO
        {
            /// <summary>
            /// Next template position to scan.
            /// </summary>
            private int FromOffset;
            /// <summary>
            /// Set after a backslash-escaped '@', so the next '@' is copied as text.
            /// </summary>
            private bool IgnorFirstAtSign;
            public int GetFromOffset()
            {
                return FromOffset;
            }
            public bool GetIgnorFirstAtSign()
            {
                return IgnorFirstAtSign;
            }
            public void SetFromOffset(int Set)
            {
                FromOffset = Set;
            }
            public void SetIgnorFirstAtSign(bool Set)
            {
                IgnorFirstAtSign = Set;
            }
        }

        private class DynamicOperation
        {
            /// <summary>
            /// 171 evaluates the next subexpression; 172 skips argCount_ subexpressions.
            /// </summary>
            public int opCode_;
            public int argCount_;
        }


        /// <summary>
        /// Typed value on the evaluation stack. Attr_ holds the type letter and selects which of
        /// strVal_, mgNumVal_ or boolVal_ is meaningful. isNull_ marks null separately from those
        /// fields.
        /// </summary>
        protected internal class ExpVal
        {
            public char Attr_ = ' ';
            public bool isContentUnicode = true;
            public bool isNull_;
            public string strVal_;
            public NUM_TYPE mgNumVal_;
            public bool boolVal_;
            /// <summary>
            /// True while strVal_ holds a blob with its prefix; convertExpVal clears it when it
            /// strips the prefix.
            /// </summary>
            public bool includeBlobPrefix;
            public Field vectorField; //if current magic value is from vector use this field to get blob prefix
            /// <summary>
            /// Null state of a field before the 'U' null-arithmetic override cleared isNull_.
            /// </summary>
            public bool originalNull_;
            internal ExpVal()
            {
            }

            /* Constructors */

            internal ExpVal(char attr, bool isNull, string mgVal, ClientManager clientManager_)
            {
                // Builds a value from its serialized form: text as is, blobs marked as prefixed,
                // numbers parsed, and booleans true only for '1'. Any other attribute throws.
                Attr_ = attr;
                isNull_ = isNull;
                switch (Attr_)
                {
                    case 'A':
                    case 'U':
                        strVal_ = mgVal;
                        break;
                    case 'O':
                    case 'V':
                        strVal_ = mgVal;
                        includeBlobPrefix = true;
                        break;

                    case 'D':
                    case 'N':
                    case 'T':
                        if (mgVal != null)
                        {
                            mgNumVal_ = new NUM_TYPE(mgVal, clientManager_);
                        }
                        else
                        {
                            mgNumVal_ = null;
                        }
                        break;

                    case 'B':
                    case 'L':
                        if (mgVal != null)
                        {
                            boolVal_ = mgVal.Equals("1");
                        }
                        else
                        {
                            boolVal_ = false;
                        }
                        break;
                    default:
                        throw new System.ApplicationException("in ExpVal.ExpVal() illegal attribute: '" +
                                                    Attr_ + "'");
                }
            }

            /*
            * ~Name: toMgVal
            * ~Description: Convert the current expVal to mgVal;
            */
            public virtual string toMgVal()
            {
                // Inverse of the constructor: numbers go through toXMLrecord, booleans become '1'
                // or '0', and an unknown attribute gives a bracketed error text.
                string val = null;
                switch (Attr_)
                {
                    case 'A':
                    case 'O':
                    case 'U':
                    case 'V':
                        val = strVal_;
                        break;
                    case 'D':
                    case 'N':
                    case 'T':
                        val = mgNumVal_.toXMLrecord();
                        break;
                    case 'B':
                    case 'L':
                        if (boolVal_)
                        {
                            val = "1";
                        }
                        else
                        {
                            val = "0";
                        }
                        break;
                    default:
                        val = "[illegal attribute: " + Attr_ + ']';
                        break;
                }
                return val;
            }


            /*
            * ~Name: attr
            * ~Description: get the attr of the exp val.
            */
            public virtual char attr()
            {
                return Attr_;
            }

            /*
            * ~Name setAttr
            * ~Description: set the attr.
            */
            public virtual void setAttr(char attr)
            {
                Attr_ = attr;
            }
        }

        /// <summary>
        /// Thrown by val_cmp_any when exactly one operand is null. It carries the first operand's
        /// attribute so callers can build a null result of that type.
        /// </summary>
        protected internal class NullValueException : SystemException
        {
            private char attr = ' ';
            public NullValueException(char type)
            {
                attr = type;
            }
            protected internal virtual char getAttr()
            {
                return attr;
            }
        }

        /// <summary>
        /// Cursor over a private copy of the expression bytes. Multi-byte numbers follow the
        /// environment's low-high flag, and the null flag it holds changes only when null
        /// arithmetic is enabled.
        /// </summary>
        private class ExpStrTracker
        {
            private sbyte[] expBytes_;
            private int posIdx_;
            private ClientManager clientManager;
            private bool isNull_;
            private bool nullArithmetic_;
            /// <summary>
            /// When true, the first byte of each pair is the low byte.
            /// </summary>
            bool lowHigh = true;

            public ExpStrTracker(sbyte[] expBytes, ClientManager clientManager_, bool nullArithmetic)
            {
                clientManager = clientManager_;
                expBytes_ = new sbyte[expBytes.Length];
                expBytes.CopyTo(expBytes_, 0);
                nullArithmetic_ = nullArithmetic;
                lowHigh = clientManager.getEnvironment().getLowHigh();
            }

            protected internal virtual void setNullResult()
            {
                // Without null arithmetic the flag stays false, so eval never forces a null
                // result.
                if (nullArithmetic_)
                {
                    isNull_ = true;
                }
            }

            protected internal virtual void resetNullResult()
            {
                if (nullArithmetic_)
                {
                    isNull_ = false;
                }
            }

            protected internal virtual bool isNull()
            {
                return isNull_;
            }

            public int get1ByteNumber()
            {
                // Unsigned byte, 0 to 255.
                int ret = (expBytes_[posIdx_] >= 0 ? expBytes_[posIdx_] : (256 + expBytes_[posIdx_]));
                posIdx_ += 1;
                return ret;
            }

            public int get2ByteNumber()
            {
                // Two bytes combined through MK_SHRT, so the result is signed. With lowHigh, bytes
                // 0x34 0x12 give 0x1234 = 4660, and 0xFF 0xFF give -1.
                int val;
                int val1 = (expBytes_[posIdx_] >= 0 ? expBytes_[posIdx_] : 256 + expBytes_[posIdx_]);
                posIdx_ += 1;
                int val2 = (expBytes_[posIdx_] >= 0 ? expBytes_[posIdx_] : 256 + expBytes_[posIdx_]);
                posIdx_ += 1;

                if (lowHigh)
                {
                    val = ExpressionEvaluator.MK_SHRT((short)val2, (short)val1);
                }
                else
                {
                    val = ExpressionEvaluator.MK_SHRT((short)val1, (short)val2);
                }

                return val;
            }

            public int get4ByteNumber()
            {
                // Reads the bytes in order into c1, c4, c3, c2. With lowHigh the first byte is the
                // least significant, so 01 00 00 00 gives 1; otherwise the first byte is the most
                // significant.
                int val;
                int c1, c2, c3, c4;
                c1 = (expBytes_[posIdx_] >= 0 ? expBytes_[posIdx_] : 256 + expBytes_[posIdx_]);
                posIdx_ += 1;
                c4 = (expBytes_[posIdx_] >= 0 ? expBytes_[posIdx_] : 256 + expBytes_[posIdx_]);
                posIdx_ += 1;
                c3 = (expBytes_[posIdx_] >= 0 ? expBytes_[posIdx_] : 256 + expBytes_[posIdx_]);
                posIdx_ += 1;
                c2 = (expBytes_[posIdx_] >= 0 ? expBytes_[posIdx_] : 256 + expBytes_[posIdx_]);
                posIdx_ += 1;

                if (lowHigh)
                {
                    val = ExpressionEvaluator.MK_LONG(c2, c3, c4, c1);
                }
                else
                {
                    val = ExpressionEvaluator.MK_LONG(c1, c4, c3, c2);
                }

                return val;
            }

            /// <summary>
            /// Reads len characters. Non-Unicode text maps each byte to one char; bytes above 0x7F
            /// are signed, so they become chars from 0xFF80 up. Unicode text reads len *
            /// BYTES_IN_CHAR bytes and swaps each pair when not lowHigh, so that Encoding.Unicode
            /// decodes little-endian input. updateIdx advances past the bytes read.
            /// </summary>
            public virtual string getString(int len, bool updateIdx, bool isUnicode)
            {
                string str;
                int resultLen;

                if (!isUnicode)
                {
                    resultLen = len;

                    char[] chars = new char[expBytes_.Length];

                    for (int i = 0; i < expBytes_.Length; i++)
                    {
                        chars[i] = (char)expBytes_[i];
                    }

                    str = new string(chars, posIdx_, len);
                }
                else
                {
                    Encoding CharEncoding = System.Text.Encoding.Unicode;
                    resultLen = len * ConstInterface.BYTES_IN_CHAR;
                    byte[] newUTFBytes = new byte[resultLen];
                    int lowHighOffset = lowHigh ? 0 : 1;
                    for (int i = posIdx_; i < posIdx_ + resultLen; i += ConstInterface.BYTES_IN_CHAR)
                    {
                        newUTFBytes[i - posIdx_] = (byte)expBytes_[i + lowHighOffset];
                        newUTFBytes[i - posIdx_ + 1] = (byte)expBytes_[i + 1 - lowHighOffset];
                    }

                    str = new string(CharEncoding.GetChars(newUTFBytes, 0, resultLen));
                }

                if (updateIdx)
                {
                    posIdx_ += resultLen;
                }
                return str;
            }

            public virtual int getOpCode()
            {
                // Two bytes form an unsigned opcode in lowHigh order, and skipOpFunctionPtr then
                // moves past 4 more, so every operator occupies 6 bytes before its operands.
                int opCode_;
                sbyte[] d = new sbyte[2];
                //set order according to low-high indicator
                d[0] = lowHigh ? expBytes_[posIdx_] : expBytes_[posIdx_ + 1];
                d[1] = lowHigh ? expBytes_[posIdx_ + 1] : expBytes_[posIdx_];
                opCode_ = (d[1] >= 0 ? d[1] : 256 + d[1]);
                opCode_ <<= 8;
                opCode_ |= (d[0] >= 0 ? d[0] : 256 + d[0]);
                posIdx_ += 2;
                this.skipOpFunctionPtr();
                return opCode_;
            }

            public int getVarIdx()
            {
                // Unsigned 2-byte index: with lowHigh, bytes 0x05 0x00 give 5.
                int varIdx;
                int offset = 0;
                if (lowHigh)
                {
                    offset = 1 - offset;
                }
                varIdx = (expBytes_[posIdx_ + offset] >= 0 ?
                    expBytes_[posIdx_ + offset] : 256 + expBytes_[posIdx_ + offset]);
                varIdx <<= 8;
                offset = 1 - offset;
                varIdx |= (expBytes_[posIdx_ + offset] >= 0 ?
                    expBytes_[posIdx_ + offset] : 256 + expBytes_[posIdx_ + offset]);
                posIdx_ += 2;
                return varIdx;
            }

            public virtual NUM_TYPE getMagicNumber(int len, bool updateIdx)
            {
                // NUM_TYPE built from len bytes at the current position.
                NUM_TYPE num = new NUM_TYPE(expBytes_, posIdx_, len, clientManager);
                if (updateIdx)
                {
                    //returns 1 more than the last read index
                    posIdx_ += len;
                }
                return num;
            }

            /// <summary>
            /// Moves past one whole subexpression without evaluating it. skipOperCnt counts the
            /// subexpressions still to skip. Literals skip their inline bytes, using the same
            /// layouts that getExpBasicValue and execOperation read. Operators add their argument
            /// count, read from one byte for variable lists. Skipping an operator with two literal
            /// arguments takes the count 1, 2, 1, 0.
            /// </summary>
            public virtual void skipOperator()
            {
                int skipOperCnt = 1;
                int opCode, num;
                ExpressionDict.ExpDesc tmpExpDesc;
                while (skipOperCnt > 0)
                {
                    skipOperCnt--;
                    opCode = getOpCode();
                    switch (opCode)
                    {
                        case 3:
                        case 4:
                            num = get4ByteNumber();
                            // The Unicode characters, then the second block of plain bytes.
                            posIdx_ += (num * ConstInterface.BYTES_IN_CHAR);
                            num = get4ByteNumber();
                            posIdx_ += num;
                            break;
                        case 5:
                        case 6:
                        case 7:
                        case 10:
                        case 12:
                            num = get2ByteNumber();
                            posIdx_ += num;
                            break;
                        case 9:
                        case 11:
                            num = get2ByteNumber();
                            posIdx_ += num;
                            num = get2ByteNumber();
                            posIdx_ += num;
                            break;

                        case 8:
                            posIdx_ += 2;
                            break;

                        // Field references carry two 2-byte indices.
                        case 1:
                        case 2:
                            posIdx_ += 4;
                            break;

                        case 495:
                            num = get2ByteNumber();
                            posIdx_ += num;
                            break;

                        default:
                            tmpExpDesc = ExpressionDict.expDesc[opCode];
                            if (tmpExpDesc.ArgCount_ < 0)
                            {
                                skipOperCnt += get1ByteNumber();
                            }
                            else
                            {
                                skipOperCnt += tmpExpDesc.ArgCount_;
                            }
                            break;
                    } // switch
                } // while
            } // skipOperator

            public virtual void skipOpFunctionPtr()
            {
                posIdx_ += 4; //skip function ptr
            }
        } // Class ExpStrTracker

    }
}

/*
 * Tracks how selected bracket kinds nest while a caller feeds characters one at a time, and
 * reports whether each character lies inside an open registered bracket. Opening characters push
 * their kind onto a stack and closing characters pop it, so each answer depends on every earlier
 * call and characters must be fed in text order. Kinds not in the registered list are ignored,
 * both for nesting and for symbol checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxriRel
{
    public class BracketChecker
    {
        #region Fields

        /// <summary>
        /// Holds only registered kinds, with the innermost open bracket on top; it persists across
        /// calls, so one instance follows one stream of text.
        /// </summary>
        private Stack<BracketType> _stack;

        private const char _squareOpen = '[';
        private const char _squareClose = ']';

        private const char _curlyOpen = '{';
        private const char _curlyClose = '}';

        private const char _parenOpen = '(';
        private const char _parenClose = ')';

        private const char _angleOpen = '<';
        private const char _angleClose = '>';

        #endregion

        #region Constructor

        /// <summary>
        /// The list reference is stored as given and must hold at least one kind; a null list fails
        /// at the Count check.
        /// </summary>
        public BracketChecker(List<BracketType> registeredBrackets)
        {
            _stack = new Stack<BracketType>();
            this.RegisteredBrackets = registeredBrackets;

            if (this.RegisteredBrackets.Count < 1) throw new ApplicationException("You must register at least one bracket in a BracketChecker.");
        }

        #endregion

        #region Properties

        public enum BracketType
        {
            None,
            SquareBrackets,
            CurlyBraces,
            Parentheses,
            AngleBrackets
        }

        public List<BracketType> RegisteredBrackets { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The push comes before the test and the pop after it, so both the opening and the closing
        /// character count as inside. With parentheses registered, "a(b)c" gives false, true, true,
        /// true, false.
        /// </summary>
        public bool IsCharBracketed(char c)
        {
            var type = GetOpenBracketType(c);

            if (type != BracketType.None)
            {
                if (this.RegisteredBrackets.Contains(type))
                {
                    this._stack.Push(type);
                }
            }

            var isRegistered = IsInsideRegisteredBracket();

            type = GetCloseBracketType(c);

            if (type != BracketType.None)
            {
                // A stray closing bracket with nothing open is left alone.
                if (this.RegisteredBrackets.Contains(type) && this._stack.Count > 0)
                {
                    // Pops the innermost open kind whatever it is; the assertion compares it with
                    // the closing kind only in debug builds.
                    var t = this._stack.Pop();
                    System.Diagnostics.Debug.Assert(t == type);
                }
            }

            return isRegistered;
        }

        /// <summary>
        /// Only classifies the character; unlike IsCharBracketed it leaves the nesting state
        /// untouched.
        /// </summary>
        public bool IsRegisteredBracketSymbol(char c)
        {
            var type = GetOpenBracketType(c);

            if (type != BracketType.None)
            {
                if (this.RegisteredBrackets.Contains(type))
                {
                    return true;
                }
            }
            else
            {
                type = GetCloseBracketType(c);

                if (type != BracketType.None)
                {
                    if (this.RegisteredBrackets.Contains(type))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool AreBracketsNowOpen()
        {
            return IsInsideRegisteredBracket();
        }

        /// <summary>
        /// Searches the whole stack, so an outer open bracket counts even when another kind is
        /// innermost; asking about an unregistered kind throws.
        /// </summary>
        public bool AreBracketsNowOpen(BracketType bracket)
        {
            if (!this.RegisteredBrackets.Contains(bracket)) throw new ApplicationException(bracket.ToString() + " is not a Registered bracket.");

            foreach (var br in _stack)
            {
                if (br == bracket) return true;
            }

            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Maps an opening character to its kind, or None for anything else; GetCloseBracketType
        /// does the same for closing characters.
        /// </summary>
        private static BracketType GetOpenBracketType(char c)
        {
            if (c == _squareOpen) return BracketType.SquareBrackets;
            if (c == _curlyOpen) return BracketType.CurlyBraces;
            if (c == _parenOpen) return BracketType.Parentheses;
            if (c == _angleOpen) return BracketType.AngleBrackets;

            return BracketType.None;
        }

        private static BracketType GetCloseBracketType(char c)
        {
            if (c == _squareClose) return BracketType.SquareBrackets;
            if (c == _curlyClose) return BracketType.CurlyBraces;
            if (c == _parenClose) return BracketType.Parentheses;
            if (c == _angleClose) return BracketType.AngleBrackets;

            return BracketType.None;
        }

        private bool IsInsideRegisteredBracket()
        {
            return (_stack.Count > 0);
        }

        #endregion
    }
}

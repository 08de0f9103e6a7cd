/*
 * Equality comparer for chars that treats an opening bracket and its matching closing bracket, (),
 * [] or {}, as equal in either order. It is exposed as a single shared instance, and its hash code
 * puts each matching pair in the same bucket.
 */
using System.Collections.Generic;

namespace MembershipModels.Flashcards
{
  sealed internal class BalancedParanthesisComparer : EqualityComparer<char>
  {
    private static readonly BalancedParanthesisComparer _instance = new BalancedParanthesisComparer();

    private BalancedParanthesisComparer()
    { 
    }

    public static BalancedParanthesisComparer Instance
    {
      get
      {
        return _instance;
      }
    }

    /// <summary>
    /// Only a mixed opening/closing pair of the same kind counts. Two identical brackets such as
    /// '(' and '(', or any other characters, return false.
    /// </summary>
    public override bool Equals(char x, char y)
    {
      if (x == '(' && y == ')' || y == '(' && x == ')')
      {
        return true;
      }

      if (x == '[' && y == ']' || y == '[' && x == ']')
      {
        return true;
      }

      if (x == '{' && y == '}' || y == '{' && x == '}')
      {
        return true;
      }

      return false;
    }

    public override int GetHashCode(char obj)
    {
      // closing brackets hash like their opening counterparts so that matching pairs agree
      if (obj == ')')
      {
        obj = '(';
      }
      else if (obj == ']')
      {
        obj = '[';
      }
      else if (obj == '}')
      {
        obj = '{';
      }

      return obj.GetHashCode();
    }
  }
}

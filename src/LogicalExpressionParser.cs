/*
 * Parses boolean expressions over caller-defined operands into a tree and evaluates that tree.
 * ParseExpression strips whitespace, converts infix to postfix with an operator stack, then builds
 * And, Or, Not and data nodes from the postfix list, parsing each operand to T once at build time.
 * Trees are cached per string in a static dictionary that is separate for each T.
 * EvaluateExpression walks a tree and calls the evaluation function on each operand it reaches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Provides the possibility to evaluate logical expressions like "equipment > 2 & (country = DE | country = AT)" where a evaluation function is implemented
/// Supported operations are: "&" (and), "|" (or), "!" (inverse) and parentheses; the operands are parsed and evaluated by the given functions
/// </summary>

public static class LogicalExpressionParser<T>
{
  /// <summary>
  /// The order also sets precedence in OperatorToStack: a lower index binds tighter, so '!' binds
  /// tightest and '&amp;' binds tighter than '|'.
  /// </summary>
  private static readonly char[] searchOps = new char[] { '!', '&', '|', '(', ')' };
  /// <summary>
  /// Keyed only by the whitespace-stripped text, so a later call with a different dataParseFunction
  /// gets the tree and parsed operands built by the first call.
  /// </summary>
  private static readonly Dictionary<string, IExpression> expressionsCache = new Dictionary<string, IExpression>();

  #region Interfaces

  public interface IExpression
  {
    bool Eval(Func<T, bool> evalFunc);
  }

  #endregion

  #region Structs

  private struct AndExp : IExpression
  {
    #region Members

    public IExpression d1;
    public IExpression d2;

    #endregion

    #region Mutator

    public bool Eval(Func<T, bool> evalFunc)
    {
      return d1.Eval(evalFunc) && d2.Eval(evalFunc);
    }

    #endregion
  }

  private struct OrExp : IExpression
  {
    #region Members

    public IExpression d1;
    public IExpression d2;

    #endregion

    #region Mutator

    public bool Eval(Func<T, bool> evalFunc)
    {
      return d1.Eval(evalFunc) || d2.Eval(evalFunc);
    }

    #endregion
  }

  private struct NotExp : IExpression
  {
    #region Members

    public IExpression d1;

    #endregion

    #region Mutator

    public bool Eval(Func<T, bool> evalFunc)
    {
      return !d1.Eval(evalFunc);
    }

    #endregion
  }

  private struct DataExp : IExpression
  {
    #region Members

    /// <summary>
    /// Parsed once in the constructor, so every evaluation of a cached tree reuses this value.
    /// </summary>
    private T evalData;

    #endregion

    #region Mutator

    public bool Eval(Func<T, bool> evalFunc)
    {
      return evalFunc(evalData);
    }

    public DataExp(Func<string, T> parseFunction, string evalString)
    {
      evalData = parseFunction(evalString);
    }

    #endregion
  }

  #endregion

  #region Methods

  /// <summary>
  /// Blank input logs a warning and counts as true with no error. Otherwise each operand evaluated
  /// overwrites wasError, so the returned success reflects only the last operand reached. Because
  /// &amp;&amp; and || short-circuit, some operands may never be evaluated.
  /// </summary>
  public static bool EvaluateExpression(string evalString, Func<string, T> dataParseFunction, Func<T, LogicalExpressionEvalFunctionOutput> dataEvalFunction, out bool retValue)
  {
    using (TordeRelProfiling.Profile("LogicalExpressionParser.EvaluateExpression"))
    {
      if (string.IsNullOrWhiteSpace(evalString))
      {
        Debug.LogWarning("[LogicalExpressionParser] Empty evalString");
        retValue = true;
        return true;
      }

      IExpression exp = ParseExpression(evalString, dataParseFunction);
      bool wasError = true;

      retValue = exp.Eval(x =>
      {
        LogicalExpressionEvalFunctionOutput output = dataEvalFunction(x);
        wasError = output.wasError;
        return output.retValue;
      });

      return !wasError;
    }
  }

  #region Parse Expression

  public static IExpression ParseExpression(string evalString, Func<string, T> dataParseFunction)
  {
    using (TordeRelProfiling.Profile("LogicalExpressionParser.ParseExpression"))
    {
      // Stripping whitespace lets "a & b" and "a&b" share one cache entry, and it means operand
      // text can never contain spaces.
      evalString = Regex.Replace(evalString, @"\s+", "");
      IExpression cachedExp;

      if (expressionsCache.TryGetValue(evalString, out cachedExp)) return cachedExp;

      List<string> postfixExpression = new List<string>();
      Stack<char> operatorStack = new Stack<char>();
      int position = 0;

      while (true)
      {
        // Each pass emits the operand text before the next operator, then hands that operator to
        // OperatorToStack. Example: "a|b&c" emits a, b and c, and ends with postfix a b c & |,
        // since & binds tighter.
        int index = evalString.IndexOfAny(searchOps, position);
        if (index == -1)
        {
          // The remaining text is the last operand. It is empty when the expression ends with ")",
          // and empty entries are skipped below.
          postfixExpression.Add(evalString.Substring(position));

          while (operatorStack.Count > 0)
          {
            postfixExpression.Add(operatorStack.Pop().ToString());
          }

          break;
        }

        if (index - position > 0)
        {
          postfixExpression.Add(evalString.Substring(position, index - position));
        }

        OperatorToStack(operatorStack, postfixExpression, evalString[index]);
        position = index + 1;
      }

      Stack<IExpression> evalStack = new Stack<IExpression>();

      // Operands push DataExp; binary operators pop the right node first, then the left. Example:
      // "a&(b|c)" gives postfix a b c | & and the tree And(a, Or(b, c)).
      foreach (string s in postfixExpression)
      {
        if (string.IsNullOrWhiteSpace(s)) continue;

        if (!IsOperator(s))
        {
          evalStack.Push(new DataExp(dataParseFunction, s));
          continue;
        }

        switch (s[0])
        {
          case '&':
            {
              IExpression d2 = evalStack.Pop(), d1 = evalStack.Pop();
              evalStack.Push(new AndExp { d1 = d1, d2 = d2 });
              break;
            }

          case '|':
            {
              IExpression d2 = evalStack.Pop(), d1 = evalStack.Pop();
              evalStack.Push(new OrExp { d1 = d1, d2 = d2 });
              break;
            }

          case '!':
            {
              IExpression d1 = evalStack.Pop();
              evalStack.Push(new NotExp { d1 = d1 });
              break;
            }
        }
      }

      // The one node left on the stack is the root, and it is cached before returning.
      IExpression toReturn = evalStack.Pop();
      expressionsCache.Add(evalString, toReturn);

      return toReturn;
    }
  }

  /// <summary>
  /// Produces display text with C#-style operators, e.g. "a&amp;b" becomes "a &amp;&amp; b"; "!" is
  /// left as is.
  /// </summary>
  public static string Beautify(string s)
  {
    return s.Replace("&", " && ").Replace("|", " || ").Replace("(", " ( ").Replace(")", " ) ");
  }

  #endregion

  #region private methods

  private static bool IsOperator(string s)
  {
    // A token is an operator only if it is exactly one character from searchOps; anything else is
    // an operand.
    return s.Length == 1 && Array.IndexOf(searchOps, s[0]) != -1;
  }

  /// <summary>
  /// '(' is pushed as a barrier, and ')' pops operators to the output down to the matching '('. Any
  /// other operator first pops every stacked operator whose searchOps index is not larger, which
  /// makes equal operators left-associative. '(' has a larger index than every operator, so popping
  /// stops there.
  /// </summary>
  private static void OperatorToStack(Stack<char> operatorStack, List<String> postfixExpression, char operatorToAdd)
  {
    switch (operatorToAdd)
    {
      case '(':
        operatorStack.Push(operatorToAdd);
        return;

      case ')':

        while (true)
        {
          string s = operatorStack.Pop().ToString();
          if (s == "(") break;
          postfixExpression.Add(s);
        }

        return;
    }

    while (operatorStack.Count > 0 && Array.IndexOf(searchOps, operatorStack.Peek()) <= Array.IndexOf(searchOps, operatorToAdd))
    {
      postfixExpression.Add(operatorStack.Pop().ToString());
    }

    operatorStack.Push(operatorToAdd);
  }

  #endregion

  #endregion
}

/*
 * Stores inspector-edited pairs of test strings and expected boolean results, with no logic of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateVisiParserTester : MonoBehaviour 
{
  [System.Serializable]
  public class Expectation 
  { 
    public string testString;
    public bool expectation;
  }
  public List<Expectation> testStrings;
}

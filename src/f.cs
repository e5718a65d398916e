/*
 * Declares an internal class with only an empty public constructor.
 */
using UnityEngine;

internal class f  {
public f(){}
}

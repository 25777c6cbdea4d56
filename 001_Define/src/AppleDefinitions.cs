/*
 * Declares an empty internal class with no fields, members or behaviour.
 */
using UnityEngine;

internal class AppleDefinitions
{
}

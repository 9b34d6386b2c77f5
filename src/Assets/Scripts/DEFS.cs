/*
 * Holds one shared integer constant that other classes read as DEFS members.
 */
using UnityEngine;

internal static class DEFS
{
    public const int INFO_TEXT_COUNT = 10;
}

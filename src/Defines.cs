/*
 * Holds one global build flag; nothing here assigns it, so it stays false.
 */
using HashStrings;
using UnityEngine;

public static class Defines
{
    public static readonly bool NO_INTERNET_VERSION;
}

namespace HashStrings
{
}

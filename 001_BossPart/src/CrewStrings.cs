/*
 * Holds two emblem display names as shared static readonly strings.
 */
using UnityEngine;

public class CrewStrings
{
    public static readonly string EmblemName = "エンブレム";
    public static readonly string RareEmblemName = "レアエンブレム";
}

/*
 * Data-free events that ScoreController raises when time or lives run out, and one step of its
 * medal ladder.
 */
using System;
using UnityEngine;

public class NoTimeLeftEvent
{
}

public class NoLivesLeftEvent
{
}

public class Medal
{
    public MedalType Type;
    public float MinScoreRatio;
}

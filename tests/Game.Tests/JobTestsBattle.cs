// The battles played to their end: quest battles, the raid boss, the tutorial battle.
using UnityEngine;
using Xunit;

public class JobTestsBattle
{
}

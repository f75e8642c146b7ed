/*
 * Inherits SkillStar's timed idle, warn and skill cycle and adds nothing to it.
 */
using DG.Tweening;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using GameLogic;
using UnityEngine.UI;

public class SpawnStar : SkillStar
{
}

/*
 * Keeps a level's best star count and best score. Change first clamps negative input to 0, then
 * raises each value on its own only when the new one is higher. For example, with 2 stars and 500
 * stored, Change(1, 800) gives 2 stars and 800.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelProgressData
{
    private int _stars;
    private int _score;

    public int stars
    {
        get { return _stars; }
    }

    public int score
    {
        get { return _score; }
    }

    public LevelProgressData(int aStars, int aScore)
    {
        _stars = aStars;
        _score = aScore;
    }

    public void Change(int aStar, int aScore)
    {
        if (aScore < 0)
            aScore = 0;

        if (aStar < 0)
            aStar = 0;

        if (_score < aScore)
            _score = aScore;

        if (_stars < aStar)
            _stars = aStar;
    }
}

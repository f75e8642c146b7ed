/*
 * Keeps every star in the level, including the six boss kinds, and tracks how many of them are
 * explodable. SetStars rebuilds the set from a level's star and boss lists and counts the Score
 * stars. Adds and removals raise a private flag, and LateUpdate then recounts explodable stars
 * once per frame, firing ExplodableStarCountChanged only when the number changes.
 * CheckStarsCollidesSegment reports the first non-sliceable star a segment touches.
 */
using GameLogic;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// StarController 管理全部Star对象的行为。
/// </summary>
public class StarController : IController
{
    private List<Star> _stars = new List<Star>();
    private bool willUpdateStarCount = false;

    // stars that can be exploded by Power slash
    private int _explodableStarCount = 0;
    public int scoreStarNum = 0;

    public List<Star> stars { get { return _stars; } }
    public int explodableStarCount { get { return _explodableStarCount; } }

    public void DetachAll()
    {
        for (int i = 0; i < _stars.Count; i++)
        {
            _stars[i--].Detach();
        }
    }

    /// <summary>
    /// This buffer is reused across calls and cleared each time, so it never holds entries from a
    /// previous level.
    /// </summary>
    private List<CStar> data = new List<CStar>(64);
    public void SetStars(CLevelItem levelData)
    {
        data.Clear();
        data.AddRange(levelData.stars);
        data.AddRange(levelData.doomBoss);
        data.AddRange(levelData.breedBoss);
        data.AddRange(levelData.expandBoss);
        data.AddRange(levelData.accelBoss);
        data.AddRange(levelData.ghostBoss);
        data.AddRange(levelData.smokeBoss);
        // scoreStarNum is counted from the data entries, whether or not AddStar found a prefab for
        // each one.
        scoreStarNum = 0;
        if(data!= null)
        {
            if(stars.Count > 0)
            {
                RemoveAllStars();
            }
                
            foreach(CStar starData in data)
            {
                AddStar(starData);
                if (starData.type == Star.enType.Score)
                {
                    scoreStarNum++;
                }
            }
        }
        // The game UI is told to reset every time, even when the level has no stars.
        UIMgr.Get(UUID.Game).Call("ResetLevel");
    }

    public Star AddStar(CStar data)
    {
        Star star;
        GameObject starObj = null;

        GameRes res = GameLogicMgr.Instance.res;

        switch (data.type)
        {
            case Star.enType.Boss:
                // Boss entries must be CSkillStar objects. Any other type gives a null d, and
                // reading bossType then throws.
                CSkillStar d = data as CSkillStar;
                starObj = res.GetPrefab("boss_" + d.bossType);
                if (starObj == null) return null;
                break;
            default:
                starObj = res.GetStarPrefab(data.type);
                if (starObj == null) return null;
                break;
        }
        
        GameObject resultObj = GameObject.Instantiate(starObj);
        star = resultObj.GetComponent<Star>();
        // The config is applied before Init positions the star and starts its motion.
        star.SetCfg(data);
        BoundaryShape shape = GameController.active.boundaryShape;
        star.Init(GameController.active, shape, shape.starContainer, data.bornPosition, data.bornAngle, data.GetMoveAngle(), data.rotateType, data.rotateSpeed, data.moveSpeed, data.pathData, data.unbinded, false, 1f);
        
        if(GameController.active.isDebugMode)
        {
            star.isDebugMode = true;
        }
        _stars.Add(star);       

        willUpdateStarCount = true;

        return star;
    }

    public void AddStar(Star star)
    {
        // Adding an existing star skips duplicates. It does not raise the count flag, so
        // explodableStarCount only catches up after a later flagged change.
        if(star != null && !_stars.Contains(star))
        {
            _stars.Add(star);
        }
    }
    public void RemoveStar(Star star)
    {
        if(star != null && star.gameObject)
        {
            star.Destroy();
        }

        _stars.Remove(star);
        willUpdateStarCount = true;
    }

    private void RemoveAllStars()
    {
        if(_stars.Count != 0)
        {
            foreach(Star star in _stars)
            {
                star.Destroy();
            }
            _stars.Clear();
        }
    }

    public void DetachObject(Star star)
    {
        _stars.Remove(star);
        willUpdateStarCount = true;
    }

    public void LateUpdate ()
    {
        if(willUpdateStarCount)
        {
            willUpdateStarCount = false;
            UpdateStarCount();
        }
    }

    private void UpdateStarCount()
    {
        // For example, if three stars are explodable and one is removed, the recount gives 2. That
        // differs from the stored 3, so the event fires once. If nothing changed, the count
        // matches and no event fires.
        int preCount = 0;
        foreach (Star star in stars)
        {
            if(star.explodable)
            {
                preCount++;
            }
        }

        if(preCount != _explodableStarCount)
        {
            _explodableStarCount = preCount;
            EventManager.ExplodableStarCountChanged();
        }
    }

    public void Reset()
    {
        // Setting the count to 0 means the next recount with explodable stars in the level differs
        // from it and fires the event.
        _explodableStarCount = 0;
        willUpdateStarCount = false;
    }

    public bool CheckStarsCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach(Star star in _stars)
        {
            // Sliceable stars are skipped. Only stars that cannot be sliced count as a collision
            // for the player.
            if(star.sliceable)
                continue;
            
            Vector3 collidePoint;
            if(star.IsCollideWithSegment(point1, point2, out collidePoint))
            {
                GameHelper.Game.PlayerCollidedWithStar(star, collidePoint);
                return true;
            }
        }
        return false;
    }
}

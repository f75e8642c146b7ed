/*
 * Counts stars for the current level and turns them into a gold reward.
 */
using UnityEngine;
using GameLogic;

public class NewScoreKeeper
{
	#region Variable

	/// <summary>
	/// 关卡切片星星数
	/// </summary>
	int sliceStarNum = 0;

	#endregion

	#region Method

	/// <summary>
	/// 关卡切片得到的星星数
	/// </summary>
	public int numStars
	{
		get
		{
			// Adds 3 minus the score stars to the slice stars and caps the sum at 3; for example,
			// scoreStarNum 2 and sliceStarNum 1 give 1 + 1 = 2.
			int remainStar = 3 - GameController.active.starCtrl.scoreStarNum;
            int curStar = sliceStarNum + remainStar;
            if (curStar > 3)
            {
                curStar = 3;
            }
			return (curStar) ;
		}
	}

    public void AddNumStar()
    {
        sliceStarNum++;
		if (sliceStarNum > 3) {
			sliceStarNum = 3;
		}
    }

	public void Reset()
	{
        sliceStarNum = 0;
	}

	public void CurrentShapeFailed()
	{
        sliceStarNum = 0;
	}

	public void CurrentShapeFinished()
	{
	}

 

	public void AddBonusCaughtScore()
	{
	}

   
	public void AddSliceScore(float remainingPercentage, float lastCutPercent, int combo)
	{
	}

	/// <summary>
	/// Gold is the star gain over the stored best, times game setting 103; for example, 3 stars,
	/// best 1 and setting 50 give 100. A negative result is clamped to 0 and not paid, then the
	/// level is marked passed and its best is raised.
	/// </summary>
	public int CalculationReward() {
		int goldReward = 0;
		LevelData curLevelData = PlayerData.Instance.data.GetLvDataByID (GameController.active.levelData.levelID);
		goldReward = (numStars - curLevelData.maxStar) * GameDataMgr.Instance.cfg.GetGameSettingById (103).IntValue;
		if (goldReward < 0) {
			goldReward = 0;
		} else {
			PlayerData.Instance.AddItemNum (1003, goldReward);
		}
		curLevelData.isPass = true;
		if (numStars > curLevelData.maxStar) {
			curLevelData.maxStar = numStars;
		}
		return goldReward;
	}

	#endregion

}

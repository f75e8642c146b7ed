/*
 * Exposes the player's sign-in data held by PlayerData and saves it; DoSingin signs in only when
 * that data allows it, then saves at once.
 */
namespace GameLogic {
	using UnityEngine;
	using DG.Tweening;
	using GameCore;

	public class SinginModel : UIModel
	{
		public SinginData singinData { get { return CSingleton<PlayerData>.Instance.data.singin; } }

		public void SaveData() {
			CSingleton<PlayerData>.Instance.Save();
		}

		public bool IsEnableSingin() {
			long curSvrTime = CSingleton<GameDataMgr>.Instance.GetCurrentSvrTime();
			// Sign-in opens once server time reaches nextSinginTime, so earlier times return
			// false.
			if(curSvrTime < this.singinData.nextSinginTime)
				return false;
			return true;
		}

		/// <summary>
		/// 签到
		/// </summary>
		public void DoSingin() {
			if(!this.singinData.IsEnableSingin())
				return;
			this.singinData.DoSingin();

			this.SaveData();
		}
	}
}

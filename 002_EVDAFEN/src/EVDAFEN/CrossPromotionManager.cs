using EVDAFEN.JSON;

namespace EVDAFEN
{
	/// <summary>
	/// Promotions for other games, loaded as JSON from a URL.
	/// </summary>
	public class CrossPromotionManager
	{
		private static CrossPromotionManager _instance;

		public static CrossPromotionManager Instance
		{
			get
			{
				if (_instance == null) _instance = new CrossPromotionManager();
				return _instance;
			}
		}

		/// <summary>
		/// The promotions last loaded, or null.
		/// </summary>
		public JValue Promos { get; private set; }

		public void LoadPromosFromURL(string pURL)
		{
			WWWUtility.OpenURL(pURL, delegate(bool pSuccess, UnityEngine.WWW pWWW)
			{
				if (pSuccess)
				{
					Promos = JValue.Decode(pWWW.text);
				}
			});
		}

		public void ClearPromos()
		{
			Promos = null;
		}
	}
}

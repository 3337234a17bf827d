using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The country ranking from the game server: on showing, it connects (or asks again) and, once the
/// scores have come, lists the countries from the most points down, one item each.
/// </summary>
public class RankingScreenController : CopatoonScreen
{
	public RankItemController ItemTemplate;
	public float ItemSpacing = 60;

	private List<RankItemController> m_items = new List<RankItemController>();
	private bool m_filled;

	public override void Show()
	{
		base.Show();
		m_filled = false;
		// The list waits for the answer to this request, not the one the login had.
		GameFlowController.Instance.RankingLoaded = false;
		if (SmartFoxConnection.Instance.LogedIn)
		{
			NetworkManager.Instance.GetScoreList();
		}
		else
		{
			SmartFoxConnection.Instance.StartConnection();
		}
	}

	void Update()
	{
		if (!m_filled && GameFlowController.Instance.RankingLoaded)
		{
			m_filled = true;
			Fill();
		}
	}

	private void Fill()
	{
		foreach (RankItemController item in m_items)
		{
			Destroy(item.gameObject);
		}
		m_items.Clear();

		List<KeyValuePair<GameMapper.CountryName, int>> ranking = new List<KeyValuePair<GameMapper.CountryName, int>>(GameFlowController.Instance.Ranking);
		ranking.Sort(delegate(KeyValuePair<GameMapper.CountryName, int> a, KeyValuePair<GameMapper.CountryName, int> b) { return b.Value.CompareTo(a.Value); });
		for (int i = 0; i < ranking.Count; i++)
		{
			RankItemController item = Instantiate(ItemTemplate) as RankItemController;
			item.transform.parent = ItemTemplate.transform.parent;
			item.transform.localPosition = ItemTemplate.transform.localPosition - new Vector3(0, ItemSpacing * i, 0);
			item.gameObject.SetActive(true);
			item.Initialize(ranking[i].Key, ranking[i].Value, i + 1);
			m_items.Add(item);
		}
	}

	public void HandleBackButton()
	{
		ShowPreviousScreen();
	}

	public override void HandleAndroidBackButton()
	{
		HandleBackButton();
	}
}

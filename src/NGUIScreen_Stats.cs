/*
 * Fills the player menu's stats list with name/value Hashtables: a Level row, then one row per
 * PlayerStatType with its value from mStatsLogic. With no GameState or no stats the list is
 * emptied.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// stats page of the player menu
public class NGUIScreen_Stats : MonoBehaviour
{
	public NGUI_ListPopulator statsList;

	public void Init()
	{
		List<Hashtable> statRows = new List<Hashtable>();

		GameState game = GameState.Instance();
		if (game != null && game.mStats != null)
		{
			Hashtable levelRow = new Hashtable();
			levelRow["name"] = "Level";
			levelRow["value"] = game.mStats.Level.ToString();
			statRows.Add(levelRow);

			foreach (PlayerStatType type in Enum.GetValues(typeof(PlayerStatType)))
			{
				Hashtable row = new Hashtable();
				row["name"] = type.ToString();
				// The n0 format groups digits with no decimals in the current culture, e.g. 12345
				// as 12,345.
				row["value"] = game.mStatsLogic.GetStat(game.mStats, type, true).ToString("n0");
				statRows.Add(row);
			}
		}

		statsList.SetListData(statRows);
		statsList.SetupKeys();
	}

	public void SelectListObject()
	{
		NGUIManager.SetSelectedObject(statsList.gameObject);
	}
}

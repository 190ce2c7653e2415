/*
 * Shows an online leaderboard page. On its first show it asks the base ScoreboardPage to fetch
 * data, supplies the fields to post (device id, saved name, level values) and gets the reply text
 * back in UpdateList. UpdateList rebuilds the rows from ranked "name|level" lines and fills the
 * player's own row from a final "name|level|rank" line. The base class toggles every button
 * through EnablePage, and any error is shown as a no-internet message.
 */
using Skill.Framework;
using Skill.Framework.ModernUI;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsPage : ScoreboardPage
{
    public GameObject ItemPrefab;
    public Transform ItemList;

    public LeadItem MyScore;

    /// <summary>
    /// Alternating row backgrounds: rows 0, 2, 4… use EvenColor and rows 1, 3, 5… use OddColor.
    /// </summary>
    public Color EvenColor = new Color(0.6f, 0.6f, 0.6f);
    public Color OddColor = new Color(0.9f, 0.9f, 0.9f);

    public Button[] Buttons;

    public override void Show()
    {
        base.Show();

        // Fetches only while the list is empty, so reopening the page keeps the last results
        // instead of requesting again.
        if (ItemList.childCount == 0)
        {
            Get();
        }
    }

    /// <summary>
    /// Static cache, so every instance reads the device identifier from SystemInfo at most once and
    /// posts the same Id.
    /// </summary>
    private static String _Id;
    protected override String Id
    {
        get
        {
            if (_Id == null)
            {
                _Id = SystemInfo.deviceUniqueIdentifier;
            }

            return _Id;
        }
    }

    protected override void EnablePage(Boolean enable)
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].interactable = enable;
        }
    }

    /// <summary>
    /// The error text is discarded, so any failure shows the same no-internet message.
    /// </summary>
    protected override void ShowError(String error)
    {
        global::Menu.ShowNoInternet();
    }

    protected override Skill.Framework.Scoreboard.Field[] GetPostFields()
    {
        // Without a saved name nothing is posted: the invalid-name message is shown and null is
        // returned in place of the field array.
        if (String.IsNullOrEmpty(GlobalSettings.MyInstance.SavedName))
        {
            global::Menu.ShowInvalidName();
            return null;
        }

        // Id, Level and Key are flagged Hash = true while Name is not; Level and Key both come
        // from the saved level value.
        return new Skill.Framework.Scoreboard.Field[]
        {
            new Skill.Framework.Scoreboard.Field() { Name = "Id", Value = Id, Hash = true },
            new Skill.Framework.Scoreboard.Field() { Name = "Name", Value = GlobalSettings.MyInstance.SavedName, Hash = false },
            new Skill.Framework.Scoreboard.Field() { Name = "Level", Value = SaveGameManager.SaveData.Level.MixedValue.ToString() , Hash = true },
            new Skill.Framework.Scoreboard.Field() { Name = "Key", Value = SaveGameManager.SaveData.Level.Key.ToString() , Hash = true },
        };
    }

    struct ScoreData
    {
        public String Name;
        public Int32 Level;
        public Int32 Degree;
    }

    /// <summary>
    /// Expected reply: a count N, then N "name|level" lines in rank order, then one
    /// "name|level|rank" line for the player. For "2\nA|15\nB|12\nC|9|37" the rows become "1 A 15"
    /// and "2 B 12", and MyScore shows "37 C 9". Empty data returns at once and keeps the old rows.
    /// </summary>
    protected override void UpdateList(string data)
    {
        if (String.IsNullOrEmpty(data))
        {
            return;
        }

        // Old rows are destroyed only after the empty-data check, so an empty reply leaves the
        // previous list visible.
        Skill.Framework.Utility.DestroyChildren(ItemList);

        StringReader reader = new StringReader(data);
        String line = reader.ReadLine();
        Int32 listSize = 0;
        Int32 degree = 1;
        // A count that does not parse, or is 0 or less, builds no rows, but the player line is
        // still read below.
        if (Int32.TryParse(line, out listSize) && listSize > 0)
        {
            List<ScoreData> scores = new List<ScoreData>();
            for (int i = 0; i < listSize; i++)
            {
                line = reader.ReadLine();
                if (line == null)
                {
                    // A reply shorter than its count stops early, and the rows built so far are
                    // kept.
                    break;
                }
                ScoreData score = ExtractScoreData(line);
                // Rank comes from line order, starting at 1, not from the reply text.
                score.Degree = degree++;
                scores.Add(score);
            }

            for (int i = 0; i < scores.Count; i++)
            {
                var g = GameObject.Instantiate(ItemPrefab);
                var item = g.GetComponent<LeadItem>();
                if (item != null)
                {
                    item.Background.color = i % 2 == 0 ? EvenColor : OddColor;

                    item.Degree.text = scores[i].Degree.ToString();
                    item.Name.text = scores[i].Name;
                    item.Score.text = scores[i].Level.ToString();
                    g.transform.SetParent(ItemList);
                }
            }
        }

        try
        {
            // The line after the rows is the player line. If the reply has ended, ReadLine gives
            // null, and the Split inside ExtractMyScoreData throws and is caught there. Degree
            // then stays -1 and "---" is shown.
            line = reader.ReadLine();
            var myData = ExtractMyScoreData(line);

            if (myData.Degree > 0)
            {
                MyScore.Degree.text = myData.Degree.ToString();
                MyScore.Name.text = myData.Name;
                MyScore.Score.text = myData.Level.ToString();

                // A ranked reply overwrites the locally saved name with the name the server
                // returned.
                GlobalSettings.MyInstance.SavedName = myData.Name;
            }
            else
            {
                MyScore.Degree.text = "---";
                MyScore.Name.text = "---";
                MyScore.Score.text = "---";
            }
        }
        catch (Exception)
        {
            MyScore.Degree.text = "---";
            MyScore.Name.text = "---";
            MyScore.Score.text = "---";
        }
    }

    /// <summary>
    /// Parses "name|level". Any other count of parts leaves Name empty and Level -1, and a level
    /// that fails int.Parse gives Name "---" and Level -1. Degree stays -1 for the caller to set.
    /// </summary>
    ScoreData ExtractScoreData(String text)
    {
        ScoreData data = new ScoreData();
        data.Name = String.Empty;
        data.Degree = -1;
        data.Level = -1;

        try
        {

            var split = text.Split(new char[] { '|' });
            if (split.Length == 2)
            {
                data.Name = split[0].Trim();
                data.Level = int.Parse(split[1].Trim());
            }
        }
        catch (Exception)
        {
            data.Name = "---";
            data.Level = -1;
        }

        return data;
    }

    /// <summary>
    /// Works like ExtractScoreData with a third part for the rank; UpdateList fills the row only
    /// when the parsed rank is above 0.
    /// </summary>
    ScoreData ExtractMyScoreData(String text)
    {
        ScoreData data = new ScoreData();
        data.Name = String.Empty;
        data.Degree = -1;
        data.Level = -1;

        try
        {
            var split = text.Split(new char[] { '|' });
            if (split.Length == 3)
            {
                data.Name = split[0].Trim();
                data.Level = int.Parse(split[1].Trim());
                data.Degree = int.Parse(split[2].Trim());
            }
        }
        catch (Exception)
        {
            data.Name = "---";
            data.Level = -1;
            data.Degree = -1;
        }

        return data;
    }

    protected override void Update()
    {
        base.Update();

        // Back is handled only when this page is on top, so Escape or the Menu key does not close
        // it from under another page.
        if (Menu.TopPage == this)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                Back();
            }
        }
    }
}

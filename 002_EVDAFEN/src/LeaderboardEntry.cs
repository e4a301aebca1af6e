/*
 * Displays one leaderboard row and converts row data to and from string dictionaries. SetEntry
 * places the row by its zero-based position and alternates the background. It fills in the name,
 * time, date and star only when the name is non-empty. Serialize writes each field as a string
 * under five keys, and Deserialize parses them back with the matching Parse methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LeaderboardEntry : MonoBehaviour {
    public GameObject GfxBackground;
    public GameObject GfxStar;
    public GameObject GfxName;
    public GameObject GfxTime;
    public GameObject GfxDate;

    public void SetEntry(LeaderboardEntryVO entry, int position) {
        // Rows are 36 units apart, with the first 18 units below the top: position 0 gives -18 and
        // position 2 gives -90.
        transform.localPosition = new Vector3(0, -18 + position * -36, 0);

        // Even and odd positions get different background sprites to stripe the rows.
        if (position % 2 == 0) {
            GfxBackground.GetComponentInChildren<tk2dSprite>().spriteId = GfxBackground.GetComponentInChildren<tk2dSprite>().GetSpriteIdByName("UI_LeaderboardEven");
        }
        else {
            GfxBackground.GetComponentInChildren<tk2dSprite>().spriteId = GfxBackground.GetComponentInChildren<tk2dSprite>().GetSpriteIdByName("UI_LeaderboardOdd");
        }

        // A null or empty name marks a blank row, and only the background stays visible.
        bool yes = !String.IsNullOrEmpty(entry.name);

        GfxName.renderer.enabled = yes;
        GfxTime.renderer.enabled = yes;
        GfxDate.renderer.enabled = yes;
        GfxStar.renderer.enabled = yes;

        if (!yes) return;

        // The displayed rank is one-based, so position 0 reads "1. name".
        GfxName.GetComponentInChildren<SimpleText>().SetText(String.Format("{0}. {1}", position + 1, entry.name));
        GfxTime.GetComponentInChildren<SimpleText>().SetText(LevelCompleteTimeSection.ToTimeString(entry.time));
        GfxDate.GetComponentInChildren<SimpleText>().SetText(String.Format("^5{0}, {1}", entry.date.ToString("m"), entry.date.Year));
        if (entry.expert) {
            // The star number picks a sprite by name from the expert or the normal folder.
            GfxStar.GetComponentInChildren<tk2dSprite>().spriteId = GfxStar.GetComponentInChildren<tk2dSprite>().GetSpriteIdByName("SkillstarsExpert/" + entry.star);
        }
        else {
            GfxStar.GetComponentInChildren<tk2dSprite>().spriteId = GfxStar.GetComponentInChildren<tk2dSprite>().GetSpriteIdByName("Skillstars/" + entry.star);
        }
    }

    public static LeaderboardEntryVO Deserialize(Dictionary<String, object> data) {
        // Every value must be present and stored as a string. A missing key throws
        // KeyNotFoundException, and text that cannot be parsed throws FormatException.
        LeaderboardEntryVO e = new LeaderboardEntryVO() {
            date = DateTime.Parse((String)data["date"]),
            name = (String)data["name"],
            time = Single.Parse((String)data["time"]),
            star = Int32.Parse((String)data["star"]),
            expert = Boolean.Parse((String)data["expert"])
        };
        return e;
    }

    public static Dictionary<String, object> Serialize(LeaderboardEntryVO e) {
        Dictionary<String, object> data = new Dictionary<string, object>();

        // All values are stored as text in default formatting so that Deserialize can parse them
        // back.
        data["date"] = e.date.ToString();
        data["name"] = e.name;
        data["time"] = e.time.ToString();
        data["star"] = e.star.ToString();
        data["expert"] = e.expert.ToString();

        return data;
    }
}

/*
 * Handles the colosseum entry mode where the player chooses a battalion of parties rather than one
 * opponent. `AddAssets` reads the ticket count, last used battalion id and message from the
 * response and queues accessory plates for loading. `LoadAssets` then fills the battalion selector
 * and ticket label. Start either begins the battle at once for the SELECT entry type, or first
 * asks for confirmation through a popup.
 */
using System.Collections.Generic;

using Commons;

public class ColosseumEntryShinou : ColosseumEntryBase
{
    [UnityEngine.SerializeField]
    private PartyBnSelector selector;

    [UnityEngine.SerializeField]
    private UILabel ticketNum;

    [UnityEngine.SerializeField]
    private ColosseumBattleConfirm confirmPopup;

    /// <summary>
    /// Battalions built from the response; the selector and `GetPartyData` read parties from it.
    /// </summary>
    private PartyBnData partyData;

    private CharacterIconAsset iconAsset;

    private string message;

    /// <summary>
    /// The initial values here are replaced on every `AddAssets` call: tickets default to 0 and the
    /// last used id to 1 when the keys are absent.
    /// </summary>
    private int ticketCount = 10;

    private int lastusepID = 1;

	public override ProtocolService.DefaultService CreateRequest()
	{
        var req = new ProtocolService.DefaultService();
        req.url = "colosseum/entry/random/";
        req.request.param.Add("evid", Colosseum.bootParam.eventID);
        return req;
	}

	public override void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
        if (iconAsset == null)
        {
            iconAsset = new CharacterIconAsset(loader);
        }

        ticketCount = 0;
        object val;
        if (data.TryGetValue("ticket_num", out val))
        {
            // `int.Parse` throws if the value is not a whole number.
            ticketCount = int.Parse(val.ToString());
        }

        lastusepID = 1;
        if (data.TryGetValue("lastusepgid", out val))
        {
            lastusepID = int.Parse(val.ToString());
        }

        if (data.TryGetValue("message", out val))
        {
            message = val.ToString();
        }
        else
        {
            // Cleared so a message from an earlier response is not reused.
            message = null;
        }

        partyData = new PartyBnData(loader, data, iconAsset);
        // Each character with a nonzero accessory id queues that accessory's plate on the loader,
        // so the plates are loaded together with the other assets.
        foreach (var battalion in partyData.bnParties)
        {
            foreach (var party in battalion.party.parties)
            {
                foreach (var chara in party.chars)
                {
                    if (chara.acce != 0)
                    {
                        AccessaryPlateAsset.AddLoadMasterId(loader, chara.acce);
                    }
                }
            }
        }
	}

	public override void LoadAssets(AssetBundleLoader loader)
	{
        selector.Init(iconAsset, partyData.bnParties, lastusepID);
        ticketNum.text = ticketCount.ToString();
        ticketNum.applyGradient = (ticketCount >= 100);
	}

    public void OnClickStart()
    {
        // For the SELECT entry type the battle starts without the confirm popup.
        if (entryParam.type == ColosseumData.ENTRYTYPE.SELECT)
        {
            parent.OnClickStartShinou(int.Parse(selector.GetSelected().pgid));
        }
        else
        {
            confirmPopup.Show(false, 1, ticketCount, message, OnCloseConfirm);
        }
    }

    private void OnCloseConfirm(object obj)
    {
        // Only a "yes" answer starts the battle; any other answer leaves the screen as it is.
        if (obj.ToString() == "yes")
        {
            parent.OnClickStartShinou(int.Parse(selector.GetSelected().pgid));
        }
    }

    public override string GetTicketMessage()
    {
        return message;
    }

    /// <summary>
    /// Copies the first party in the selected battalion that has at least one real character (cid
    /// neither empty nor "0"). If every party is empty, a blank party is returned.
    /// </summary>
    public override ColosseumData.Party GetPartyData()
    {
        var selectedBattalion = selector.GetSelected();

        PartyData.Party firstParty = null;
        foreach (var party in selectedBattalion.party.parties)
        {
            foreach (var c in party.chars)
            {
                // One real character is enough to pick this party, so the inner loop stops here
                // and the outer loop stops right after.
                if (!string.IsNullOrEmpty(c.cid) && c.cid != "0")
                {
                    firstParty = party;
                    break;
                }
            }

            if (firstParty != null)
            {
                break;
            }
        }

        if (firstParty != null)
        {
            var ret = new ColosseumData.Party();
            ret.pid = firstParty.pid;
            ret.name = firstParty.name;
            ret.bpt = firstParty.bpt;
            foreach (var card in firstParty.chars)
            {
                var c = new ColosseumData.Char();
                c.mid = card.mid;
                c.cid = card.cid;
                c.attr = card.attr;
                c.rare = card.rare;
                c.awake = card.cawake;
                ret.chars.Add(c);
            }
            return ret;
        }

        return new ColosseumData.Party();
    }

    public override int GetPid()
    {
        // The selected battalion's id is stored as a string and parsed here, so a non-numeric id
        // throws.
        return int.Parse(selector.GetSelected().pgid);
    }
}

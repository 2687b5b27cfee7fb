/*
 * Save-data record for a CauseAndEffectSystem that holds only its completion flag. Fill copies
 * IsComplete out for saving; Load writes it back into the instance passed in and returns that same
 * instance.
 */
using System;

[Serializable]
public class CauseAndEffectSerializer : ISerializer<CauseAndEffectSystem>
{
    public bool isTerminated;

    public CauseAndEffectSerializer()
    {
    }

    public void Fill(CauseAndEffectSystem ces)
    {
        this.isTerminated = ces.IsComplete;
    }

    public CauseAndEffectSystem Load(CauseAndEffectSystem cae)
    {
        return this.CAE(cae);
    }

    public CauseAndEffectSystem CAE(CauseAndEffectSystem cae)
    {
        cae.IsComplete = this.isTerminated;
        return cae;
    }

    public string Key(int saveSlot, string uuid)
    {
        return CauseAndEffectSerializer.Identifier(saveSlot, uuid);
    }

    public static string Identifier(int saveSlot, string uuid)
    {
        // Example: uuid "abc" with slot 2 gives the key "abc_CauseAndEffectSystem_2", so each slot
        // gets its own key.
        return uuid + "_CauseAndEffectSystem_" + ((object) saveSlot).ToString();
    }
}

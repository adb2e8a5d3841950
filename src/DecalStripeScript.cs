/*
 * Shows enemy deaths since startDeathCount as up to four stripe renderers, or as the object's own
 * mesh once the count passes four. Start hides the object's own mesh, reads the counter from the
 * PlayerPrefs-tagged object and enables renderers to match. With no such object nothing changes,
 * and with a count of zero or less the own mesh stays hidden.
 */
using UnityEngine;

class DecalStripeScript : MonoBehaviour {
    public MeshRenderer[] lines;
    public int startDeathCount;
    // Use this for initialization
    void Start()
    {
        GameObject playerPrefs = GameObject.FindGameObjectWithTag("PlayerPrefs");
        if (playerPrefs != null)
        {
            this.GetComponent<MeshRenderer>().enabled = false;
            PlayerPrefsScript playerPrefsScript = playerPrefs.GetComponent<PlayerPrefsScript>();
            if (playerPrefsScript.GetEnemyDeathsCounter() - startDeathCount > 0)
            {
                // Example: a counter of 7 with startDeathCount 5 gives 2, which enables lines[0]
                // and lines[1]. A difference of 5 or more shows the own mesh and no stripes. Case
                // 4 needs lines to hold four entries.
                switch (playerPrefsScript.GetEnemyDeathsCounter() - startDeathCount)
                {
                    case 1:
                        lines[0].enabled = true;
                        break;
                    case 2:
                        lines[0].enabled = true;
                        lines[1].enabled = true;
                        break;
                    case 3:
                        lines[0].enabled = true;
                        lines[1].enabled = true;
                        lines[2].enabled = true;
                        break;
                    case 4:
                        lines[0].enabled = true;
                        lines[1].enabled = true;
                        lines[2].enabled = true;
                        lines[3].enabled = true;
                        break;
                    default:
                        this.GetComponent<MeshRenderer>().enabled = true;
                        break;
                }
            }
        }
    }
}

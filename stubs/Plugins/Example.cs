// Stand-in for the ad SDK's script on the main object. No ad network is reachable, so a reward
// video answers unwatched and grants nothing; only a test's own call sets rewardWatched.
using UnityEngine;

public class Example : MonoBehaviour
{
    public bool rewardWatched;

    /// <summary>Type 1 unlocks the chosen sect, type 2 grants the market item.</summary>
    public void ShowRewardAd(int type)
    {
        if (!rewardWatched)
        {
            Debug.Log("reward video not watched");
            return;
        }
        if (type == 1) Singleton<GlobalUiMgr>.Instance.welcomeJs.rewardCallback();
        else if (type == 2) Singleton<GlobalStoreMgr>.Instance.adCallback();
    }
}

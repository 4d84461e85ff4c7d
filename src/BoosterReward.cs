/*
 * A slide-in panel that offers a booster in return for watching a rewarded video. Start places it
 * at _startPos and shows one random booster object from _boosters. A click casts the index to
 * Booster and requests the video, and the callback raises OnRewardBooster only on success. The
 * panel closes afterwards whether or not the reward was granted. Open slides the panel in only
 * when an ad is ready.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BoosterReward : MonoBehaviour
{
    [SerializeField]
    List<GameObject> _boosters;

    public Action<Booster> OnRewardBooster;

    private Booster _boosterChoosed;

    [SerializeField]
    Vector2 _startPos = new Vector2(-400, 0);
    void Start()
    {
        transform.localPosition = _startPos;
        foreach (var item in _boosters)
        {
            item.SetActive(false);
        }
        int index = UnityEngine.Random.Range(0, _boosters.Count);
        // The default choice before any click; the random index only picks which object is
        // visible.
        _boosterChoosed = Booster.Fireball;
        _boosters[index].SetActive(true);
    }

    public void OnClickReward(int indexBooster)
    {
        // The index has to follow the order of the Booster enum.
        _boosterChoosed = (Booster)indexBooster;
        Reward();
    }

    void Reward()
    {
        // Without an AdsManager nothing happens, and the panel stays open.
        if (AdsManager.Instance)
        {
            AdsManager.Instance.ShowRewardedVideo(RewardCallback);
        }
    }

    void RewardCallback(bool result)
    {
        if (result && OnRewardBooster != null)
        {
            OnRewardBooster(_boosterChoosed);
        }
        Close();
    }
    public void Close()
    {
        transform.DOMoveX(_startPos.x, 0.4f);
    }
    public void Open()
    {
        if (AdsManager.Instance && AdsManager.Instance.IsAdReady() )
        {
            // Slides in to an x of -20 over 0.4 seconds.
            transform.DOMoveX(-20, 0.4f);
        }
    }
}

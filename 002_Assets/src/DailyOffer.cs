/*
 * Button offering a rewarded ad tagged DailyCrownsOffer. A click disables it until the ad call
 * reports back, and a successful result hides it at once. Rewards come from the AdFinished
 * handler, which stays subscribed from Awake to OnDestroy even while the object is hidden. That
 * handler sets the next offer time to now plus DailyCrownsOfferPeriod, recalculates each reward
 * and spawns its resource elements in _spawnRect.
 */
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Effects;
using UnityEngine;

public class DailyOffer : ButtonComponent
{
    [SerializeField]
    private List<RewardInformation> _rewards;
    [SerializeField]
    private RectTransform _spawnRect;



    protected override void Awake()
    {
        base.Awake();

        Click += OnClick;

        AdManager.AdFinished += AdManagerOnAdFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AdManager.AdFinished -= AdManagerOnAdFinished;
    }

    private void OnEnable()
    {
        // A re-shown offer starts clickable whatever state the last click left it in.
        IsInteractable = true;
    }

    private void OnClick(ButtonComponent buttonComponent)
    {
        IsInteractable = false;

        MonoSingleton<AdManager>
            .Instance
            .ShowRewardedAd(
                "DailyCrownsOffer",
                result =>
                {
                    IsInteractable = true;
                    if(result)
                    {
                        Hide(true);
                    }
                });
    }

    private void AdManagerOnAdFinished(string adTag)
    {
        if(adTag != "DailyCrownsOffer")
        {
            return;
        }

        GameData.NextDailyCrownsOfferTime = UnbiasedTime.Instance.Now().AddSeconds(GameSettings.DailyCrownsOfferPeriod);

        foreach(var reward in _rewards)
        {
            reward.RecalculateResourceAmount();

            ResourcesSpawner.SpawnResourceElements(reward.ResourceType, reward.ResourceAmount, reward.ElementCapacity, _spawnRect);
        }
    }
}

/*
 * Shop screen that builds one ShopItem tile per ShopItems.Data entry under a grid and opens or
 * closes in one of two placements. The tiles are built once on enable. When the Purchaser reports
 * initialization with a true flag, they are all destroyed and rebuilt so crown items pick up store
 * prices. ShowShop records the "in" or "over" placement, and HideShop uses it to restore either
 * the start menu or the bottom panel. Every tile shares the one confirmation dialog.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Shop;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Followers;
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    public bool IsOpen { get; private set; }

    [SerializeField]
    private UIController _uiController;

    [SerializeField]
    private GameObject _startMenu;

    [SerializeField]
    private GameObject _shopScreen;
    [SerializeField]
    private Button _shopButton;
    [SerializeField]
    private GameObject _crown;
    [SerializeField]
    private GameObject _crowns;
    [SerializeField]
    private GameObject _coin;
    [SerializeField]
    private GameObject _coins;

    [SerializeField]
    private KingRewardButton _kingRewardButton;

    [SerializeField] private Assets.Scripts.UI.Shop.ShopItem _shopItemPrefab;
    [SerializeField] private RectTransform _grid;

    [SerializeField] private Assets.Scripts.UI.Shop.BuyItemConfirmationDialog _confirmationDialog;
    /// <summary>
    /// Tiles this controller created, kept so they can be destroyed when prices are rebuilt.
    /// </summary>
    private readonly System.Collections.Generic.List<Assets.Scripts.UI.Shop.ShopItem> _shopItems = new System.Collections.Generic.List<Assets.Scripts.UI.Shop.ShopItem>();
    /// <summary>
    /// Placement from the last ShowShop call with "in" or "over"; any other string leaves it
    /// unchanged.
    /// </summary>
    private string _position;

    [SerializeField]
    private GameObject _botPanel;

    [SerializeField]
    private GameObject _interstitialsLabel;

    [SerializeField]
    private BackButtonHandler _backButtonHandler;
    private void Awake()
    {
        Purchaser.Initialized += PurchaserOnInitialized;
        _kingRewardButton.Initialize();

        _backButtonHandler.CloseMethod = () =>
        {
            HideShop();
        };
    }

    private void OnEnable()
    {
        // Called with false, so the tiles are created only if none exist yet.
        PurchaserOnInitialized(false);
        _kingRewardButton.Click += KingRewardButtonOnClick;
    }

    private void OnDisable()
    {
        _kingRewardButton.Click -= KingRewardButtonOnClick;
    }
    private void OnDestroy()
    {
        Purchaser.Initialized -= PurchaserOnInitialized;
    }

    private void KingRewardButtonOnClick(ButtonComponent buttonComponent)
    {
        MonoSingleton<GameController>.Instance.UIController.KingsChestWindow.Show();
    }

    private void PurchaserOnInitialized(bool flag)
    {
        if (flag)
        {
            // A true flag means the store is ready. It unsubscribes so the rebuild happens once,
            // then clears the existing tiles so they can be recreated with localized prices.
            Purchaser.Initialized -= PurchaserOnInitialized;

            foreach (Assets.Scripts.UI.Shop.ShopItem shopItem in _shopItems)
            {
                Destroy(shopItem.gameObject);
            }
            _shopItems.Clear();
        }
        else if (_shopItems.Count > 0)
        {
            return;
        }

        foreach (ShopItemDescription itemDescription in ShopItems.Data)
        {
            Assets.Scripts.UI.Shop.ShopItem shopItem = Instantiate(_shopItemPrefab);
            shopItem.Initialize(itemDescription, _confirmationDialog);
            // Passing false keeps the prefab's local layout values relative to the grid instead of
            // preserving its world position.
            shopItem.transform.SetParent(_grid, false);
            _shopItems.Add(shopItem);
        }
    }

    public void ShowShop(string pos)
    {
        // A second call while the shop is open does nothing, so the placement stays the one from
        // the first call.
        if (_shopScreen.gameObject.activeSelf)
        {
            return;
        }
        _shopScreen.gameObject.SetActive(true);
        _shopScreen.GetComponent<Animator>().Play("Appearance");
        _crown.gameObject.SetActive(true);
        _crowns.gameObject.SetActive(true);
        _coin.gameObject.SetActive(true);
        _coins.gameObject.SetActive(true);
        _kingRewardButton.gameObject.SetActive(true);
        // "in" replaces the start menu; "over" opens on top of it and shows the bottom panel.
        if(pos == "in")
        {
            _uiController.HideStartMenu();
            _position = pos;
        }
        else if(pos == "over")
        {
            _botPanel.gameObject.SetActive(true);
            _position = pos;
        }
        IsOpen = true;
        // The interstitials label is shown only while nothing has been purchased.
        _interstitialsLabel.SetActive(!GameData.HasSomethingPurchased);
    }

    public void HideShop()
    {
        _shopScreen.gameObject.SetActive(false);
        // Undoes whatever the recorded placement changed. _position is not reset, so a later hide
        // reuses it.
        if(_position == "in")
        {
            _uiController.ShowStartMenu();
        }
        else if(_position == "over")
        {
            _botPanel.gameObject.SetActive(false);
        }
        IsOpen = false;
    }
    /// <summary>
    /// With true, an "in" shop rolls the bottom panel down instead of bringing the start menu back;
    /// false is the same as HideShop().
    /// </summary>
    public void HideShop(bool dontShowStartMenu)
    {
        if (dontShowStartMenu)
        {
            _shopScreen.gameObject.SetActive(false);
            if (_position == "in")
            {
                _uiController.RolldownBotPanel();
            }
            else if (_position == "over")
            {
                _botPanel.gameObject.SetActive(false);
            }
            IsOpen = false;
        }
        else 
        {
            HideShop();
        } 
    }
}

/*
 * Drives one shop button whose role comes from shopButtonType and productType: Dialog opens a
 * confirmation dialog for a product, Buy and BuyIngame start purchases, Restore restores items,
 * and DialogCancel closes the dialog. Start caches the shop system from the object tagged
 * StoreKitManager, the tracker updater from the one tagged FlurryManager, and optional text
 * renderers found by name. Update screens out buttons that cannot act, then turns a press on the
 * collider into a pressed look and a release on it into the action. The static dialogIsShowing and
 * currentProduct fields are shared by all instances, so the Dialog button decides what the Buy
 * button purchases.
 */
using UnityEngine;

class ShopButtonScript : MonoBehaviour
{
    public Camera viewCamera;

    /// <summary>
    /// Recorded in Start and restored after each press, so the pressed scale never becomes the
    /// baseline.
    /// </summary>
    private Vector3 savedScaleButton;
    public Vector3 scaleDownButton = new Vector3(0.9f, 0.9f, 1f);

    public enum ShopButtonType
    {
        Buy,
        Dialog,
        DialogCancel,
        Restore,
        BuyIngame
    }

    public enum ProductType
    {
        None,
        UnlimitedJumps,
        UnlockLevels,
        Season
    }

    public ShopButtonType shopButtonType;
    public ProductType productType;

    public Transform dialog;

    /// <summary>
    /// Static, so every button sees the same dialog state. Dialog sets it, and DialogCancel and
    /// OnProductPurchase clear it.
    /// </summary>
    protected static bool dialogIsShowing = false;

    private ShopSystem shopSystem;

    private MeshRenderer unlimitedJumpsText;
    private MeshRenderer unlockText;
    private MeshRenderer waitText;
    private MeshRenderer seasonText;

    private FlurryUpdater flurryUpdater;

    /// <summary>
    /// Set only by a press that hits this button's collider. A release acts only when this is set,
    /// so a drag that starts elsewhere and ends here does nothing.
    /// </summary>
    private bool wasDown = false;

    private AudioSource clickSound;

    // should be attached child objects
    private MeshRenderer buyable;
    private MeshRenderer confirmed;

    private tk2dSprite sprite;
    private const string NORMAL_BUTTON_ON = "UI_Menu_Button_Default_ON_01";
    private const string NORMAL_BUTTON_OFF = "UI_Menu_Button_Default_OFF_01";

    /// <summary>
    /// Set when a purchase starts or the product is owned, and cleared by OnProductPurchase. While
    /// it is set, Update ignores input on every button type except DialogCancel.
    /// </summary>
    private bool buttonLocked = false;

    void Start()
    {
        clickSound = GetComponent<AudioSource>();
        sprite = GetComponent<tk2dSprite>();

        savedScaleButton = transform.localScale;

        InitShopSystem();

        // Logging is optional: without the tagged object or its component, flurryUpdater stays
        // null and each log call is skipped.
        GameObject flurryManager = GameObject.FindGameObjectWithTag("FlurryManager");
        if (flurryManager != null)
        {
            FlurryBehavior flurryBehavior = flurryManager.GetComponent<FlurryBehavior>();

            if (flurryBehavior != null)
            {
                flurryUpdater = flurryBehavior.updater;
            }
        }

        if (shopButtonType == ShopButtonType.Dialog)
        {
            // Only Dialog buttons look for the Confirm and Buyable children, which switch to show
            // that the product is owned.
            Transform confirmedChild = transform.Find("Confirm");
            if (confirmedChild != null)
            {
                confirmed = confirmedChild.GetComponent<MeshRenderer>();
            }

            Transform buyableChild = transform.Find("Buyable");
            if (buyableChild != null)
            {
                buyable = buyableChild.GetComponent<MeshRenderer>();
            }
        }

        // These text renderers are found anywhere in the scene by name, and any that are missing
        // stay null and are skipped.
        GameObject obj = GameObject.Find("SeasonText");
        if (obj != null)
        {
            seasonText = obj.GetComponent<MeshRenderer>();
        }

        obj = GameObject.Find("UnlockText");
        if (obj != null)
        {
            unlockText = obj.GetComponent<MeshRenderer>();
        }

        obj = GameObject.Find("UnlimitedJumpsText");
        if (obj != null)
        {
            unlimitedJumpsText = obj.GetComponent<MeshRenderer>();
        }

        obj = GameObject.Find("WaitText");
        if (obj != null)
        {
            waitText = obj.GetComponent<MeshRenderer>();
        }
    }

    private void InitShopSystem()
    {
        if (shopSystem == null)
        {
            GameObject obj = GameObject.FindGameObjectWithTag("StoreKitManager");
            if (obj != null)
            {
                shopSystem = obj.GetComponent<ShopSystemBehavior>().shopSystem;
            }

            if (HasPurchasedProduct())
            {
                if (buyable != null)
                {
                    buyable.enabled = false;
                }
                if (confirmed != null)
                {
                    confirmed.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Holds the product identifier set by the last Dialog button released and read by Buy buttons.
    /// The purchase follows the dialog's product, not the Buy button's own productType.
    /// </summary>
    static protected string currentProduct;

    void Update()
    {
        // DialogCancel buttons bypass these checks, so they work without a shop system and while
        // the dialog is open.
        if (shopButtonType != ShopButtonType.DialogCancel)
        {
            if (shopSystem == null || buttonLocked)
            {
                return;
            }

            // Dialog buttons ignore input while any dialog is open.
            if (shopButtonType == ShopButtonType.Dialog && dialogIsShowing)
            {
                return;
            }

            // Ownership locks the button and shows the confirmed look. If OnProductPurchase clears
            // the lock, the next frame locks it again as long as the product is still owned.
            if (HasPurchasedProduct())
            {
                if (buyable != null)
                {
                    buyable.enabled = false;
                }
                if (confirmed != null)
                {
                    confirmed.enabled = true;
                }

                buttonLocked = true;

                return;
            }
        }
        
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);

                // Began acts as a press, Ended as a release, and Canceled undoes the press. Other
                // phases are ignored.
                switch (t.phase)
                {
                    case TouchPhase.Began:
                        SafeHitInfo(t.position);
                        break;
                    case TouchPhase.Ended:
                        UseShop(t.position);
                        break;
                    case TouchPhase.Canceled:
                        ResetButton();
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            // Other platforms, including the editor, use the left mouse button the same way.
            if (Input.GetMouseButtonDown(0))
            {
                SafeHitInfo(Input.mousePosition); 
            }

            if (Input.GetMouseButtonUp(0))
            {
                UseShop(Input.mousePosition);
            }
        }
    }

    void UseShop(Vector3 position)
    {
        if (wasDown)
        {
            // The release must also hit the collider. If it misses, no action runs, but the button
            // is still reset below.
            Ray ray = GetViewCamera().ScreenPointToRay(position);

            RaycastHit hit;

            if (collider.Raycast(ray, out hit, 100000000.0f))
            {
                if (clickSound != null && !clickSound.isPlaying)
                {
                    clickSound.Play();
                }

                switch (shopButtonType)
                {
                    case ShopButtonType.Dialog:

                        // Every product text is hidden first, so only the chosen product's text
                        // shows.
                        ResetTextMeshes();

                        switch (productType)
                        {
                            case ProductType.UnlimitedJumps:
                                if (unlimitedJumpsText != null)
                                {
                                    unlimitedJumpsText.enabled = true;
                                }
                                currentProduct = ProductIdentifiers.UNLIMITEDJUMPS;
                                break;
                            case ProductType.UnlockLevels:
                                if (unlockText != null)
                                {
                                    unlockText.enabled = true;
                                }
                                currentProduct = ProductIdentifiers.LEVELUNLOCKER;
                                break;
                            case ProductType.Season:
                                if (seasonText != null)
                                {
                                    seasonText.enabled = true;
                                }
                                currentProduct = ProductIdentifiers.SEASON4;
                                break;
                            default:
                                break;
                        }

                        if (dialog != null)
                        {
                            // Local x = 0 puts the dialog in view and -10 is its hidden place; z
                            // is kept unchanged.
                            dialog.localPosition = new Vector3(0, 0, dialog.localPosition.z);

                            dialogIsShowing = true;
                        }

                        break;

                    case ShopButtonType.DialogCancel:

                        // Sets the time scale back to 1 as the dialog closes, as OnProductPurchase
                        // also does.
                        Time.timeScale = 1f;
                        if (dialog != null)
                        {
                            dialog.localPosition = new Vector3(-10, 0, dialog.localPosition.z);
                        }

                        dialogIsShowing = false;

                        break;

                    case ShopButtonType.Buy:

                        // Locked before the purchase starts, so repeated taps cannot start it
                        // twice. OnProductPurchase clears the lock.
                        buttonLocked = true;

                        shopSystem.PurchaseProduct(currentProduct, 1, new ShopSystem.OnProductPurchase(OnProductPurchase), new ShopSystem.OnProductPurchase(OnProductPurchaseSuccedded));

                        ResetTextMeshes();

                        if (waitText != null)
                        {
                            waitText.enabled = true;
                        }

                        if (flurryUpdater != null)
                        {
                            flurryUpdater.LogBuyEvent(FlurryEvent.CLICK_BUY_ITEM, currentProduct);
                        }

                        break;

                    case ShopButtonType.Restore:

                        shopSystem.RestoreItems();

                        break;
                    case ShopButtonType.BuyIngame:
                        // Only UnlimitedJumps starts a purchase here, yet for any product type the
                        // texts below still switch to the wait text.
                        switch (productType)
                        {
                            case ProductType.UnlimitedJumps:

                                buttonLocked = true;

                                shopSystem.PurchaseProduct(ProductIdentifiers.UNLIMITEDJUMPS, 1, new ShopSystem.OnProductPurchase(OnProductPurchase), new ShopSystem.OnProductPurchase(OnProductPurchaseSuccedded));

                                break;
                        }

                        ResetTextMeshes();

                        if (waitText != null)
                        {
                            waitText.enabled = true;
                        }

                        break;
                }
            }

            // Runs after every release that follows a press on this button, hit or not, so the
            // pressed look is always undone.
            ResetButton();
        }
    }

    void ResetButton()
    {    
        transform.localScale = savedScaleButton;
        if (shopButtonType == ShopButtonType.Restore)
        {
            // Only Restore buttons swap between the ON and OFF sprites; other types show a press
            // through scale alone.
            sprite.spriteId = sprite.GetSpriteIdByName(NORMAL_BUTTON_OFF);
        }

        wasDown = false;
    }

    void SafeHitInfo(Vector3 position)
    {
        Ray ray = GetViewCamera().ScreenPointToRay(position);

        RaycastHit hit;

        // Tests the ray against this button's own collider only, so each button decides for
        // itself. The distance of 1e8 makes the ray effectively unlimited.
        if (collider.Raycast(ray, out hit, 100000000.0f))
        {
            transform.localScale = scaleDownButton;

            if (shopButtonType == ShopButtonType.Restore)
            {
                sprite.spriteId = sprite.GetSpriteIdByName(NORMAL_BUTTON_ON);
            }
            wasDown = true;
        }
    }

    Camera GetViewCamera()
    {
        if (viewCamera == null)
            return Camera.main;
        else
            return viewCamera;
    }

    #region ShopSystem things

    #region ShopSystem Callbacks
    /// <summary>
    /// Passed first to PurchaseProduct. Whatever purchased says, it hides the dialog, sets the time
    /// scale to 1 and unlocks the button.
    /// </summary>
    public void OnProductPurchase(bool purchased, string productName)
    {
        if (dialog != null)
        {
            dialog.localPosition = new Vector3(-10, 0, dialog.localPosition.z);
        }

        dialogIsShowing = false;
           
        Time.timeScale = 1f;

        buttonLocked = false;
    }

    /// <summary>
    /// Logs only purchases reported as successful, and only when a tracker updater was found.
    /// </summary>
    public void OnProductPurchaseSuccedded(bool purchased, string productName)
    {
        if (flurryUpdater != null)
        {
            if (purchased)
            {
                flurryUpdater.LogBuyEvent(FlurryEvent.BOUGHT_ITEM, productName);
            }
        }
    }

    #endregion


    /// <summary>
    /// Maps productType to a product identifier. None, or a missing shop system, counts as not
    /// purchased.
    /// </summary>
    private bool HasPurchasedProduct()
    {
        if (shopSystem != null)
        {
            switch (productType)
            {
                case ProductType.UnlimitedJumps:
                    return shopSystem.HasPurchasedProduct(ProductIdentifiers.UNLIMITEDJUMPS);
                case ProductType.UnlockLevels:
                    return shopSystem.HasPurchasedProduct(ProductIdentifiers.LEVELUNLOCKER);
                case ProductType.Season:
                    return shopSystem.HasPurchasedProduct(ProductIdentifiers.SEASON4);
            }
        }

        return false;
    }

    #endregion



    #region Reset

    /// <summary>
    /// Hides the wait text and all product texts, and callers then enable the one they need.
    /// </summary>
    private void ResetTextMeshes()
    {
        if (waitText != null)
        {
            waitText.enabled = false;
        }

        if (unlockText != null)
        {
            unlockText.enabled = false;
        }

        if (unlimitedJumpsText != null)
        {
            unlimitedJumpsText.enabled = false;
        }

        if (seasonText != null)
        {
            seasonText.enabled = false;
        }
    }

    #endregion
}

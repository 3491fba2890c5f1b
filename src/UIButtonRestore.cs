/*
 * Checks a configured list of product IDs against the codeless IAP store controller when the
 * button is clicked, or once at start if enabled, and calls OnRestore for each product that holds
 * a receipt. The controller is looked up in OnEnable and Start and kept once found, so restoring
 * does nothing until the codeless listener has one. Missing products, products without receipts
 * and any thrown exception are reported through UILog instead of interrupting the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(Button))]
public class UIButtonRestore : MonoBehaviour
{
    /*
	Button Component
	 */

    private Button restoreButton;

    //IAP controller
    private IStoreController storeController;

    //Setting Product
    public bool autoRestoreAtStart = false;
    public List<string> productIdList = new List<string>();

    //Delegate called for each restored product
    public delegate void OnRestoreDelegate(string productId);
    public OnRestoreDelegate OnRestore;

    void Awake()
    {
        restoreButton = GetComponent<Button>();
        // Clearing first drops any listeners assigned in the inspector, so a click runs only the
        // restore.
        restoreButton.onClick.RemoveAllListeners();
        restoreButton.onClick.AddListener(() =>
        {
            IAPRestore();
        });
    }
    void Start()
    {
        // The controller is cached only while still null; if the codeless listener has none yet,
        // it stays null until a later OnEnable or Start finds one.
        if (this.isActiveAndEnabled && UnityEngine.Purchasing.CodelessIAPStoreListener.Instance.StoreController != null && storeController == null)
        {
            storeController = CodelessIAPStoreListener.Instance.StoreController;
        }
        // Start runs after OnEnable, so a controller cached by either is already set here.
        if (autoRestoreAtStart)
        {
            IAPRestore();
        }
    }
    void OnEnable()
    {
        if (this.isActiveAndEnabled && UnityEngine.Purchasing.CodelessIAPStoreListener.Instance.StoreController != null && storeController == null)
        {
            storeController = CodelessIAPStoreListener.Instance.StoreController;
        }
        if (storeController != null && UILog.isDebugMode)
        {
            string log = "[UIButtonRestore]: \n";
            foreach (Product i in storeController.products.all)
            {
                log += i.metadata.localizedTitle + " hasReceipt: " + i.hasReceipt + "\n";
            }
            UILog.Log(log);
        }
    }

    /*
        Restore Call
        auto-call if autoRestoreAtStart is checked
    */
    private void IAPRestore()
    {
        try
        {
            if (this.isActiveAndEnabled)
                if (storeController != null)
                {
                    foreach (string id in productIdList)
                    {
                        // WithID gives null for an ID the store does not know, which the else
                        // branch reports.
                        Product product = storeController.products.WithID(id);
                        if (product != null)
                        {
                            if (product.hasReceipt && OnRestore != null)
                            {
                                // Subscribers get the product definition's ID once per listed
                                // product with a receipt.
                                OnRestore(product.definition.id);
                            }
                            else
                            {
                                UILog.Log("[UIButtonRestore]: " + id + " NOT Has Receipt");
                            }
                        }
                        else
                        {
                            UILog.LogError("[UIButtonRestore]: " + id + " NOT FOUND!!!");
                        }
                    }
                }
        }
        catch (Exception e)
        {
            // The exception is logged and not rethrown, so a failing lookup never escapes the
            // click handler.
            UILog.LogError("[UIButtonRestore]: " + e.Message);
        }
    }
}

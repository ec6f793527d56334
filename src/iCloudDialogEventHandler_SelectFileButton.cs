/*
 * Reports a local or cloud choice to the confirm scene when clicked, and stays non-interactable
 * for the first second after each enable.
 */
using System;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using UnityEngine;

public class iCloudDialogEventHandler_SelectFileButton : CSButton
{
    public enum ContentType
    {
        Local,
        Cloud,
    }

    [SerializeField]
    ContentType contentType;

    InteractabilityHandler interactabilityHandler;

    protected void SetInteractable(bool interactable)
    {
          // Finds the handler once, adding one to the object when none exists, and reuses the
          // cached field after that.
          if (interactabilityHandler == null)
        {
            interactabilityHandler = GetComponent<InteractabilityHandler>();
            if (interactabilityHandler == null)
            {
                interactabilityHandler = gameObject.AddComponent<InteractabilityHandler>();

            }
        }

        interactabilityHandler.SetInteractable(this, interactable);
    }

    protected override async void OnEnableEx()
    {
        base.OnEnableEx();
        SetInteractable(false);
        // The 1000 ms wait keeps the button from being clicked in the first second after it is
        // enabled.
        await Task.Delay(1000);
        SetInteractable(true);
    }


    protected override void OnClicked()
    {
        base.OnServiceChanged();

        switch (contentType)
        {
            case ContentType.Local:
                iCloudDialogEventHandler_ConfirmScene.UseLocalFile();
                break;
            case ContentType.Cloud:
                iCloudDialogEventHandler_ConfirmScene.UseCloudFile();
                break;
        }
    }
}

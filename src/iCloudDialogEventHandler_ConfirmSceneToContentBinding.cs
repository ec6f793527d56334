/*
 * Hands a bound view either the local or the cloud file from the confirm scene's static
 * properties, picked by the serialized contentType; any other value yields null.
 */
using ZALVETIA.Essentials;
using UnityEngine;

public class iCloudDialogEventHandler_ConfirmSceneToContentBinding : ServiceToBinding<iCloudDialogEventHandler_ConfirmScene, ZALVETIA.FileSystem.ContentWithTail>
{
    public enum ContentType
    {
        Local,
        Cloud,
    }

    [SerializeField]
    ContentType contentType;

    protected override ZALVETIA.FileSystem.ContentWithTail GetData()
    {
        switch (contentType)
        {
            case ContentType.Local:
                return iCloudDialogEventHandler_ConfirmScene.LocalFile;
            case ContentType.Cloud:
                return iCloudDialogEventHandler_ConfirmScene.CloudFile;
            default:
                return null;
        }
    }
}

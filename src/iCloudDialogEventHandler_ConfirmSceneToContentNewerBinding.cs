/*
 * Tells a bound view whether the chosen file, local or cloud, is newer than the other by comparing
 * the tail timestamps stored by the confirm scene.
 */
using ZALVETIA.Essentials;
using UnityEngine;

public class iCloudDialogEventHandler_ConfirmSceneToContentNewerBinding: ServiceToBinding<iCloudDialogEventHandler_ConfirmScene, bool>
{
    public enum ContentType
    {
        Local,
        Cloud,
    }

    [SerializeField]
    ContentType contentType;

    protected override bool GetData()
    {
        switch (contentType)
        {
            case ContentType.Local:
                // The comparison is strict, so equal timestamps make both Local and Cloud false
                // and both show as older.
                return iCloudDialogEventHandler_ConfirmScene.LocalFile.tail.timestamp > iCloudDialogEventHandler_ConfirmScene.CloudFile.tail.timestamp;
            case ContentType.Cloud:
                return iCloudDialogEventHandler_ConfirmScene.LocalFile.tail.timestamp < iCloudDialogEventHandler_ConfirmScene.CloudFile.tail.timestamp;
            default:
                return false;
        }
    }
}

/*
 * Shows a conflict scene for a local and a cloud copy of a file and holds the caller's response
 * until one is picked. ShowDialog stores the response and both files in static fields, loads the
 * scene additively, awaits the response, then unloads the scene. UseLocalFile and UseCloudFile
 * settle the stored response only while it is still Waiting.
 */
using System;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using ZALVETIA.FileSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

public class iCloudDialogEventHandler_ConfirmScene : AiCloudDialogEventHandler
{
    [SerializeField]
    string sceneName = "CloudConflictScene";

    /// <summary>
    /// Static so the static Use methods can reach the pending response; set to null once a choice
    /// settles it.
    /// </summary>
    static Response cloudResponse;

    [CheatGuiInvokable(true, true)]
    public async void TestLoadScene()
    {
        // A response still Waiting means a dialog is already open, so a second test call returns
        // early.
        if (cloudResponse != null && cloudResponse.Result == CallResult.Waiting)
            return; //no double calls please

        cloudResponse = new Response();
        // Sample tails: local is 2.44 hours old and cloud 4.32 hours old, so the local file shows
        // as newer.
        LocalFile = new ContentWithTail()
        {
            tail = new Tail()
            {
                contentChecksum = 123,
                timestamp = DateTime.Now.AddHours(-2.44),
            },
        };
        CloudFile = new ContentWithTail()
        {
            tail = new Tail()
            {
                contentChecksum = 456,
                timestamp = DateTime.Now.AddHours(-4.32),
            },
        };
        ShowDialog(LocalFile, CloudFile, cloudResponse);
        await cloudResponse;
    }


    public static ContentWithTail LocalFile {get; private set;}
    public static ContentWithTail CloudFile {get; private set;}

    public override async void ShowDialog(ContentWithTail localFile, ContentWithTail cloudFile, Response response)
    {
        Debug.Log("[iCloudDialogEventHandler_ConfirmScene] ShowDialog called");

        cloudResponse = response;
        LocalFile = localFile;
        CloudFile = cloudFile;
        Debug.LogFormat("[iCloudDialogEventHandler_ConfirmScene] SceneManager.LoadSceneAsync( {0}, {1} );",
            sceneName.Quoted(),
            "LoadSceneMode.Additive");
        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        Debug.Log("[iCloudDialogEventHandler_ConfirmScene] ShowDialog waiting for decision");

        await response;

        Debug.Log("[iCloudDialogEventHandler_ConfirmScene] End ShowDialog");
        
        // Reached only after the awaited response settles, so the scene stays loaded until a
        // choice is made.
        SceneManager.UnloadSceneAsync(sceneName, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
    }

    public static void UseLocalFile()
    {
        if (cloudResponse != null && cloudResponse.Result == CallResult.Waiting)
        {
            // A local choice is reported as Error and a cloud choice as Success; clearing the
            // field makes later clicks do nothing.
            cloudResponse.Result = CallResult.Error;
            cloudResponse = null;
        }
    }

    public static void UseCloudFile()
    {
        if (cloudResponse != null && cloudResponse.Result == CallResult.Waiting)
        {
            cloudResponse.Result = CallResult.Success;
            cloudResponse = null;
        }
    }
}

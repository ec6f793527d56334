/*
 * Saves and restores the DecisionHandler singleton's decisions as the scene-construction handler
 * of type "DecisionsHandler". It reports data to save only when the singleton exists and has at
 * least one saved decision. Store serializes the instance to bytes with UnitySerializer. Restore
 * deserializes those bytes into the live instance, and Clear calls ClearAll. Restore and Clear use
 * the instance without checking that it exists.
 */
using UnityEngine;
using ZALVETIA.GameSDK.SceneConstruction;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;

public class TacticModeDecisionsSavegameHandler : ASceneConstructionHandler
{
    #region properties

    public override string ConstructionHandlerType => "DecisionsHandler";

    public override bool HasDataToSave => SingletonInitializationBehaviour<DecisionHandler>.DoesSingletonInstanceExist(false) && SingletonInitializationBehaviour<DecisionHandler>.instance.HasAnyDecisionSaved;

    #endregion


    #region public methods

    protected override byte[] _Store()
    {
        UnitySerializer serializer = new UnitySerializer();
        // Passed as ICustomUnitySerialization: as a component it would convert to bool and only that one byte be written.
        UnitySerializer.Serialize(serializer, (ICustomUnitySerialization)SingletonInitializationBehaviour<DecisionHandler>.instance);
        return serializer.ByteArray;
    }

    protected override void _Restore(byte[] data)
    {
        var serializer = new UnitySerializer(data);
        // Fills the existing DecisionHandler instance instead of creating a new object.
        UnitySerializer.Deserialize(serializer, typeof(DecisionHandler), SingletonInitializationBehaviour<DecisionHandler>.instance, false);
    }

    protected override void _Clear(bool undoable)
    {
        SingletonInitializationBehaviour<DecisionHandler>.instance.ClearAll();
    }

    #endregion
}

/*
 * Cheat GUI command that finds an InstructionMachineHandler_CSV in the scene and runs the
 * instruction block named by sequenceName, which defaults to "Intro".
 */
using UnityEngine;
using ZALVETIA.GameSDK.Instruction;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;

public class CheatStartSequence : InitializationBehaviour
{
    #region serialized fields

    [CheatGuiDisplayable]
    private string sequenceName = "Intro";

    #endregion

    #region cheat gui methods

#pragma warning disable IDE0051 // Remove unused private members
    [CheatGuiInvokable]
    private void StartSequence()
    {
        // Searches the scene on every invoke; if there is no handler, it logs an error and runs
        // nothing.
        var seqExecuter = FindObjectOfType<InstructionMachineHandler_CSV>();
        if (seqExecuter == null)
        {
            Debug.LogError($"[{nameof(CheatStartSequence)}] No {nameof(InstructionMachineHandler_CSV)} found");
            return;
        }

        seqExecuter.ExecuteInstructionBlock(sequenceName);
    }
#pragma warning restore IDE0051 // Remove unused private members

    #endregion
}

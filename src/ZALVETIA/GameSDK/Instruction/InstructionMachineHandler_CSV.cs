/*
 * Finds one named block of rows in a semicolon-separated text asset and plays it as a coroutine.
 * SetState rows change a layer state through the injected StateManager at once, and Wait rows
 * pause the coroutine. Any other command is logged and skipped.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using UnityEngine;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;

namespace ZALVETIA.GameSDK.Instruction
{
    /// <summary>
    /// Runs named blocks of instructions read from a CSV text, one instruction a row:
    /// "block;SetState;layer;state" sets a layer state, "block;Wait;seconds" waits before the next row.
    /// The rows of a block run in their order.
    /// </summary>
    public class InstructionMachineHandler_CSV : InitializationBehaviour
    {
        [SerializeField]
        private TextAsset instructionsCsv = null;

        [Injected]
        private StateManager stateManager;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), GetService(out stateManager, null, false, true, false));
        }

        public void ExecuteInstructionBlock(string blockName)
        {
            // The text is split afresh on every call. Trim also drops a '\r' before each line
            // break, and block names must match the first column exactly, including case.
            var rows = instructionsCsv.text.Split('\n')
                .Select(x => x.Trim().Split(';'))
                .Where(x => x[0] == blockName)
                .ToList();
            if (rows.Count == 0)
            {
                Debug.LogError($"[{nameof(InstructionMachineHandler_CSV)}] No instruction block {blockName.Quoted()}");
                return;
            }
            // Returns at once, so two calls run their blocks side by side.
            StartCoroutine(Execute(rows.ToArray()));
        }

        private IEnumerator Execute(string[][] rows)
        {
            foreach (var row in rows)
            {
                switch (row[1])
                {
                    case "SetState":
                        stateManager.Set(row[2], row[3]);
                        break;
                    case "Wait":
                        // With the invariant culture, "0.5" waits half a second under any locale.
                        // Malformed text throws and ends the block at that row.
                        yield return new WaitForSeconds(float.Parse(row[2], CultureInfo.InvariantCulture));
                        break;
                    default:
                        Debug.LogError($"[{nameof(InstructionMachineHandler_CSV)}] Unknown instruction {row[1].Quoted()}");
                        break;
                }
            }
        }
    }
}

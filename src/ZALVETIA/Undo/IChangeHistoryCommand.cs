/*
 * Declares a history command with a settable group index and a Perform method that returns another
 * command.
 */
using UnityEngine;

namespace ZALVETIA.Undo
{
    public interface IChangeHistoryCommand
    {
        int GroupIndex { get; set; }

        IChangeHistoryCommand Perform();
    }
}

/*
 * Builds text from a bound file and a bound newer flag, showing N/A until the file binding is
 * bound.
 */
using System;
using System.Globalization;
using ZALVETIA.Essentials;
using ZALVETIA.FileSystem;
using UnityEngine;

public class iCloud_ContentWithTailText : UIText<IBinding<ContentWithTail>, IBinding<bool>>
{
    [SerializeField][TextArea(2, 3)]
    [Tooltip("{0}: Timestamp, {1}: <OLDER/NEWER>")]
    string pattern = "Use <Cloud/Local> File\n{0}, {1}\n({2} bytes)";

    protected override string GetText()
    {
        if (!Source.IsBound)
            return "N/A";

        // Placeholders are filled by plain replacement: {0} the timestamp in local time with ja-JP
        // formatting, {1} NEWER or OLDER, {2} the content length.
        return pattern
            .Replace("{0}", Source.Data.tail.timestamp.ToLocalTime().ToString(new CultureInfo("ja-JP")))
            .Replace("{1}", Source2.Data ? "NEWER" : "OLDER")
            .Replace("{2}",Source.Data.content.Length.ToString());
    }
}

/*
 * Shows the localized label of its source entry, looked up from the entry's field-name key.
 */
using ZALVETIA.Essentials;

public class OptionFieldNameTextSetter : UIText_Localized<AOptionEntry>
{
    protected override string GetText()
    {
        return Localizer.Text(Source.FieldNameLokaString);
    }
}

/// <summary>
/// Splits text into rows on CRLF and each row into cells on tabs. It then strips a leading quote
/// pair and collapses doubled quotes, and TableReader exposes the resulting jagged array by row.
/// </summary>
public class TableReader
{
  protected string[][] _table;

  public int RowCount { get { return _table.Length; } }

  public string[] GetRow(int row)
  {
    return _table[row];
  }
}

public class TabDelimitedTableReader : TableReader
{
  public TabDelimitedTableReader(string txt)
  {
    _ParseTabDelimited(txt);
  }

  private void _ParseTabDelimited(string txt)
  {
    // Only CRLF separates rows, so a lone LF stays inside a cell. Empty input gives one row
    // holding one empty cell.
    string[] lines = txt.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
    int rows = lines.Length;
    _table = new string[rows][];
    for(int i = 0; i < rows; i++)
    {
      string rowToParse = lines[i];
      _table[i] = rowToParse.Split('\t');

      for (int j = 0; j < _table[i].Length; j++)
      {
        string entry = _table[i][j];
        if (entry.StartsWith("\""))
        {
          // Drops the first and last character, then "" becomes ": the cell "x""y" becomes x"y.
          entry = entry.Substring(1, entry.Length - 2);
        }
        entry = entry.Replace("\"\"", "\"");
        _table[i][j] = entry;
      }
    }
  }
}

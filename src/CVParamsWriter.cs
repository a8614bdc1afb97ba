/// <summary>
/// Buffers text as lines. print adds to a pending fragment, and println joins that fragment to its
/// argument, stores the result as the next line and clears the fragment. lines copies the stored
/// lines into an array; pending print text is left out.
/// </summary>
public class CVParamsWriter
{
  internal int lineNum = 0;
  internal System.Collections.ArrayList lines_Renamed = new System.Collections.ArrayList();
  internal string paramsName = "none";
  internal string data = string.Empty;
  public CVParamsWriter(string s)
  {
    paramsName = s;
  }
  public void println(string s)
  {
    s = data + s;
    lines_Renamed.Insert(lineNum, s);
    lineNum++;
    data = string.Empty;
  }
  public void print(string s)
  {
    data = data + s;
  }
  public string[] lines()
  {
    string[] lines2 = new string[lines_Renamed.Count];
    for(int i = 0; i < lines_Renamed.Count; i++)
    {
      lines2[i] = (string) lines_Renamed[i];
    }
    return lines2;
  }
}

/// <summary>
/// Buffers text as lines. print adds to a pending fragment, and println joins that fragment to its
/// argument, stores the result as the next line and clears the fragment. lines copies the stored
/// lines into an array; pending print text is left out.
/// </summary>
public class CVParamsWriter
{
  internal int lineNum = 0;
  internal System.Collections.ArrayList lines_ = new System.Collections.ArrayList();
  internal string paramsName = "none";
  internal string data = string.Empty;
  public CVParamsWriter(string s)
  {
    paramsName = s;
  }
  public void println(string s)
  {
    s = data + s;
    lines_.Insert(lineNum, s);
    lineNum++;
    data = string.Empty;
  }
  public void print(string s)
  {
    data = data + s;
  }
  public string[] lines()
  {
    string[] result = new string[lines_.Count];
    for(int i = 0; i < lines_.Count; i++)
    {
      result[i] = (string) lines_[i];
    }
    return result;
  }
}

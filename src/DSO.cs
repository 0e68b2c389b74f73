using System.Collections.Generic;

// DSO = Dictionary String Object
public class DSO : Dictionary<string, object>
{
}

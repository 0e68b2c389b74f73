using System.Collections.Generic;

// DSO = Dictionary String Object
public class DSO : Dictionary<string, object>
{
	// Returns the DSO so that adds can chain (MissionDefs).
	public new DSO Add(string key, object value) { base.Add(key, value); return this; }
}

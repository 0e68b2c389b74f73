/*
 * Exposes metaPost, which reads no state and returns an empty string.
 */
using UnityEngine;
using System.Security.Cryptography;

public class SBPostMeta {
	
	public static string metaPost() {
		
		return (string.Empty);
	}
}

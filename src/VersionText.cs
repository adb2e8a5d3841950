/*
 * Shows the version of the running assembly in this object's tk2d text mesh and moves it in x to
 * sit next to 1.5. Any exception is only logged.
 */
using System;
using System.Reflection;
using UnityEngine;

public class VersionText : MonoBehaviour {
	void Start () {
		try {
		    Assembly assembly = Assembly.GetExecutingAssembly();
			if (assembly != null) {
		    	AssemblyName assemblyName = assembly.GetName();
		    	var versionString = assemblyName.Version.ToString();
				Debug.Log("version :" + versionString);
				
				var textMesh = GetComponent<tk2dTextMesh>();
				if (textMesh != null) {
					textMesh.text = versionString;
					textMesh.Commit();
					
					var meshRenderer = GetComponent<MeshRenderer>();
					if (meshRenderer != null) {
						var bounds = meshRenderer.bounds;
						var pos = transform.position;
						// The object's x becomes 1.5 minus half the extent, which is a quarter of
						// the text width to the left of 1.5.
						pos.x = 1.5f - bounds.extents.x / 2.0f;
						transform.position = pos;
					}
				}
			}
		} catch (Exception ex) {
			Debug.Log(ex);
		}
	}
}

/*
 * Draws an editor gizmo spline through the node positions, in pathColor, sampled pathResolution
 * times.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GoTransformPath : MonoBehaviour {
	public Color pathColor = Color.magenta;
	public int pathResolution = 50;
	public List<Transform> nodes = new List<Transform>();
	
	public void OnDrawGizmos () {
		// A spline needs two or more nodes.
		if (nodes.Count <= 1) return;	
		GoSpline path = new GoSpline(nodes.Select(x => x.position).ToList(), false);
		Gizmos.color = pathColor;
		path.drawGizmos(pathResolution);
	}
}

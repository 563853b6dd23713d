using UnityEngine;
using System.Collections.Generic;


	/// <summary>
	/// Builds a flat ribbon mesh along a list of points, with a round cap at each end.
	/// </summary>
	public class LineDraw : MonoBehaviour {
		Material ribbonMaterial;
	
		float ribbonWidth = 0.3f;
		Mesh ribbonMesh;
		MeshRenderer ribbonMeshRenderer;
		Color ribbonColor = new Color(1,0,0,1);    // Ribbon's color
		private Vector3[] vertexBuffer;
		private int[] indexBuffer;
		private int indexCount = 0, vertexCount = 0;
		private const int CAP_VERTS = 16;
		/// <summary>
		/// Call once before use; Init expects the MeshFilter and MeshRenderer on this object.
		/// </summary>
		public void Create(){
		gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>();
		Init();
		}
		public void Init()

		{
			ribbonMesh = null;
			ribbonMesh = new Mesh();
			ribbonMesh.Clear();
			ribbonMesh.name = "LineDrawMesh";
			ribbonMesh.vertices = vertexBuffer = null;
			ribbonMesh.triangles = indexBuffer = null;
			ribbonMesh.RecalculateBounds();
	    
	    
			MeshFilter mf = gameObject.GetComponent<MeshFilter>();
			mf.mesh = ribbonMesh;
	    
			// The shader is looked up by name, so it must be included in the build.
			ribbonMaterial = new Material(Shader.Find("BelrafenLineDraw"));
			ribbonMeshRenderer = gameObject.GetComponent<MeshRenderer>();
			ribbonMeshRenderer.GetComponent<Renderer>().material = ribbonMaterial;
			ribbonMeshRenderer.GetComponent<Renderer>().material.color = ribbonColor;
		}	    
	    


		public void BuildRibbonMesh(List<Vector3> splinePoints)
		{
			// Fewer than two points gives an empty mesh.
			if(splinePoints == null || splinePoints.Count < 2) {
				ribbonMesh.Clear();
				return;
			}
		    
			float halfWidth = ribbonWidth * 0.5f;

			int numPoints = splinePoints.Count;
			int numSegments = numPoints -1;
		    
			// Each non-end point adds four unique vertices
			// End points add two, could be eight in the cap case, but we'll reuse some on the sides to save memory
			// Add sixteen more for each cap

			int vertsPerSegment = 4;
			int verticesNoCaps = vertsPerSegment * numSegments;
			int indicesPerSegment = 12;
			// Example: 3 points make 2 segments. That gives 8 segment vertices plus 34 cap
			// vertices, and 12*2-6 = 18 segment indices plus 90 cap indices.
			int indicesNoCaps = indicesPerSegment * numSegments - 6; // No indices for end caps
		    
			// Two end caps, plenty of redundant verts for side, but let it be
			int totalVertices = verticesNoCaps + CAP_VERTS * 2 + 2;
			int totalIndices = indicesNoCaps + (CAP_VERTS - 1) * 3 * 2;
		    
			vertexBuffer = null;
			indexBuffer = null;
		    
			vertexBuffer = new Vector3[totalVertices];
			indexBuffer = new int[totalIndices];
		    
			// Generate vertex and index values
			int v = 0;
			Vector3 p0 = Vector3.zero, p1 = Vector3.zero, d=Vector3.zero, off = Vector3.zero;
			for (int i = 0; i < numSegments; ++i) {
				p0 = splinePoints[i];
				p1 = splinePoints[i + 1];
		        
				d = p1 - p0;
		        
				// Adjust width to make it normal to current segment
				if (d.magnitude < 0.000001f) {
					// Points are overlapping. Set offset to x. Assuming camera points along z direction.
					off = new Vector3(halfWidth, 0, 0);
				}
				else {
					d = halfWidth * (p1-p0).normalized;
					// Rotates the direction 90 degrees in the xy plane, so the width lies across
					// the segment as seen along z.
					off = new Vector3(d.y, -d.x, d.z);
				}
		        
				// Set verts, connected or not
				vertexBuffer[v] = p0 - off;
				vertexBuffer[v+1] = p0 + off;
				vertexBuffer[v+2] = p1 - off;
				vertexBuffer[v+3] = p1 + off;
		        
				v += vertsPerSegment;
			}
		    
			// Each cap gets a center vertex plus CAP_VERTS rim vertices forming a fan of triangles
			Quaternion rot = Quaternion.AngleAxis(360f/15f, Vector3.forward);
			// Beginning cap
			p0 = splinePoints[0];
			p1 = splinePoints[1];
			off = Vector3.right * halfWidth;
			vertexBuffer[v++] = p0;
			for (int i = 0; i < CAP_VERTS; ++i) {
				vertexBuffer[v++] = p0 + off;
				off = rot * off;
			}
		    
			p0 = splinePoints[numPoints-2];
			p1 = splinePoints[numPoints-1];
			off = Vector3.right * halfWidth;
			vertexBuffer[v++] = p1;	// The tip
			for (int i = 0; i < CAP_VERTS; ++i) {
				vertexBuffer[v++] = p1 + off;
				off = rot * off;
			}
		    
			// Now the indices for the whole thing
			v=0;
			int index = 0;
			// Each segment gets its own quad plus two triangles bridging to the next segment's
			// first two vertices, filling the gap at the joint.
			for (int i = 0; i < numSegments-1; i++) {
				indexBuffer[index] = v;
				indexBuffer[index+1] = v+2;
				indexBuffer[index+2] = v+1;
			
				indexBuffer[index+3] = v+1;
				indexBuffer[index+4] = v+2;
				indexBuffer[index+5] = v+3;
			
				indexBuffer[index+6] = v+3;
				indexBuffer[index+7] = v+2;
				indexBuffer[index+8] = v+4;
			
				indexBuffer[index+9] = v+5;
				indexBuffer[index+10] = v+3;
				indexBuffer[index+11] = v+2;
			
				index += indicesPerSegment;
				v += vertsPerSegment;
			}
		    
			// Last segment is just the standard one without the last part
			indexBuffer[index] = v;
			indexBuffer[index+1] = v+2;
			indexBuffer[index+2] = v+1;

			indexBuffer[index+3] = v+1;
			indexBuffer[index+4] = v+2;
			indexBuffer[index+5] = v+3;
		    
			//vertexBuffer[v+4] is now used for the first cap vertex
			index += 6;
			// v now equals 4 * numSegments, the centre of the beginning cap.
			v += vertsPerSegment;
		    
			// Now the caps
			for (int i = 0; i < CAP_VERTS-1; ++i) {
				indexBuffer[index] = v;
				indexBuffer[index+1] = v + i+2;
				indexBuffer[index+2] = v + i+1;
				index += 3;
			}
		    
			// Skips the centre and 16 rim vertices to reach the end cap's centre.
			v += CAP_VERTS + 1;
		    
			for (int i = 0; i < CAP_VERTS-1; ++i) {
				indexBuffer[index] = v;
				indexBuffer[index+1] = v + i+2;
				indexBuffer[index+2] = v + i+1;
				index += 3;
			}
		    
			v += CAP_VERTS + 1;
		    
			// Now that we have the verts and indices calculated,
			// clear the mesh and add these things in
			ribbonMesh.Clear();
			ribbonMesh.name = "LineMesh";
			ribbonMesh.vertices = vertexBuffer;
			ribbonMesh.triangles = indexBuffer;
			ribbonMesh.RecalculateBounds();
		    
			// Lastly, set the ribbon color
			ribbonMeshRenderer.GetComponent<Renderer>().material.color  = ribbonColor;
		}
	    
		/// <summary>
		/// Only zero has an effect; other counts are ignored.
		/// </summary>
		public void SetVertexCount(int n)    // Set it back to zero to destry the mesh
		{
			if (n == 0) {
				BuildRibbonMesh(null);
			}
		}
	    
		/// <summary>
		/// c1 is ignored; the colour reaches the material on the next build.
		/// </summary>
		public void SetColors(Color c0, Color c1) // Calling this just sets the start color now
		{
			ribbonColor = c0;
		}
	    
		/// <summary>
		/// w1 is ignored; the width applies on the next build.
		/// </summary>
		public void SetWidth(float w0, float w1)	// No reason to allow a width array, just one width
		{
			ribbonWidth = w0;
		}
	}

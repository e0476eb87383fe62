/*
 * Makes a mesh ripple by offsetting each vertex of its rest shape along one axis by a sine of time
 * plus the vertex's own coordinates, and writes the result back to the mesh every unpaused frame.
 */
using UnityEngine;

[System.Serializable]
public class SinusCurveModifier : MonoBehaviour
{
	[System.NonSerialized]
	public static int AXIS_X = 0;
	[System.NonSerialized]
	public static int AXIS_Y = 1;
	[System.NonSerialized]
	public static int AXIS_Z = 2;
	
	public float scale = 1.0f;
	public float speed = 1.0f;
	public int axis = SinusCurveModifier.AXIS_Z;
	
	private float timer = 0.0f;
	private int index;
	/// <summary>
	/// Rest positions, captured once in Start; offsets are always taken from these, so they do not
	/// build up across frames.
	/// </summary>
	private Vector3[] baseHeight;
	private Vector3[] currentVertices;
	
    public MeshFilter meshFilter;
    private Mesh mesh;
	
	public new void Start()
	{
		mesh = meshFilter.mesh;
		
		if(baseHeight == null)
			baseHeight = mesh.vertices;
		
		currentVertices = new Vector3[baseHeight.Length];
	}
	
	public void Update()
	{
		if(LoopHandler.gameInPause)
			return;
		
		float deltaTime = Time.deltaTime;
		
		if(deltaTime > 0.0625f)
			deltaTime = 0.0625f;
		
		timer += deltaTime;
		
		for(int i = index; i < currentVertices.Length; i++)
		{
			// Vertices with a different x+y+z sum get a different phase, which makes the wave
			// travel across the mesh.
			var tmpVtx = baseHeight[i];
			
			// Once 0.06 s of frame time has gathered, the vertex reached at that point gets twice
			// the scale and the timer restarts.
			if(timer >= 0.06f)
			{
				index = i;
				timer = 0;
				
				if(axis == SinusCurveModifier.AXIS_X)
					tmpVtx.x = tmpVtx.x + Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y
					+ baseHeight[i].z) * (scale * 2);
				else
					if(axis == SinusCurveModifier.AXIS_Y)
					tmpVtx.y = tmpVtx.y + Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y
					+ baseHeight[i].z) * (scale * 2);
				else
					if(axis == SinusCurveModifier.AXIS_Z)
					tmpVtx.z = tmpVtx.z + Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y
					+ baseHeight[i].z) * (scale * 2);
			}
			else
			{
				if(axis == SinusCurveModifier.AXIS_X)
					tmpVtx.x = tmpVtx.x + Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y
					+ baseHeight[i].z) * (scale);
				else
					if(axis == SinusCurveModifier.AXIS_Y)
					tmpVtx.y = tmpVtx.y + Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y
					+ baseHeight[i].z) * (scale);
				else
					if(axis == SinusCurveModifier.AXIS_Z)
					tmpVtx.z = tmpVtx.z + Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y
					+ baseHeight[i].z) * (scale);
			}
			
			currentVertices[i] = tmpVtx;
		}
		
		if(index >= currentVertices.Length)
			index = 0;
		
        // Assigning the array copies it into the mesh, so the same buffer can be reused on the
        // next frame.
        mesh.vertices = currentVertices;
	}
}

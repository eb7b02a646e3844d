/*
 * Turns an ordered list of GridCells into a Dreamteck spline and samples positions and tangents
 * along it. SplineComputer objects and SplinePoints are drawn from static pools shared by every
 * TrackPath, and the spline pool is seeded on first construction. The path counts as closed when
 * its first and last cells are equal. StartUpdateSpline must build m_Spline before the tangent and
 * path query methods run, because they evaluate it. FinishUpdateSpline then restores world space,
 * and Discard returns the spline to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Splines = Dreamteck.Splines;


public class TrackPath
{
	public bool m_Discarded = false;

	private bool m_IsClosed = false;

	//--- Pooling ---

	private static bool m_Initialized = false;
	private static int m_StartingPool = 5;
	private static int m_MaxSplinePool = 15;
	private static int m_MaxPointPool = 30;
	
	/// <summary>
	/// Number of samples taken per cell span in the path queries.
	/// </summary>
	static int m_PathPrecision = 5;
	/// <summary>
	/// Distance from a point to its tangent handle, used by GetTangent.
	/// </summary>
	static float m_CurveSize = 1.6f;
	/// <summary>
	/// -1 means not derived yet. It is set once to the PathGenerator size / 3, so a size of 1.2
	/// gives 0.4, and ChangedScene does not reset it.
	/// </summary>
	static float m_RoundedEnd = -1.0f;
	/// <summary>
	/// The uvScale V component is the spline length times this ratio, so the texture tiling follows
	/// the track length.
	/// </summary>
	static float m_LengthRatio = 0.333f;

	static LinkedList<Splines.SplineComputer> m_SplinePool = new LinkedList<Splines.SplineComputer>();
	static LinkedList<Splines.SplinePoint> m_SplinePointPool = new LinkedList<Splines.SplinePoint>();

	//Path Variable
	private List<GridCell> m_Path = new List<GridCell>();
	private Splines.SplineComputer m_Spline;

	public TrackPath(List<GridCell> i_Path) : this()
	{
		// Copies the list so later edits to the caller's list do not change this path.
		m_Path = new List<GridCell>(i_Path);
		CheckLoop();
	}

	public TrackPath()
	{
		// Seeds the pool with m_StartingPool splines only once per scene, because ChangedScene
		// clears m_Initialized.
		if(!m_Initialized)
		{
			m_Initialized = true;
			
			while(m_SplinePool.Count < m_StartingPool)
			{
				GameObject go = GameObject.Instantiate(LandscapingManager.Instance.m_BaseSpline);
				ReturnSpline(go.GetComponent<Splines.SplineComputer>());
			}
			
			if(m_RoundedEnd == -1.0f)
			{
				m_RoundedEnd = m_SplinePool.First.Value.GetComponent<Splines.PathGenerator>().size / 3.0f;
			}

			LandscapingManager.Instance.m_OnDestroyed += ChangedScene;
		}
	}

	public int PathCount
	{
		get { return m_Path.Count; }
	}

	/// <summary>
	/// Runs when the manager is destroyed. It empties the spline pool and allows the next TrackPath
	/// to seed it again.
	/// </summary>
	private static void ChangedScene()
	{
		m_Initialized = false;
		m_SplinePool.Clear();

		if (LandscapingManager.Exists()) {
			LandscapingManager.Instance.m_OnDestroyed -= ChangedScene;
		}
	}

	private static Splines.SplineComputer GetSpline()
	{
		Splines.SplineComputer spline = null;

		if(m_SplinePool.Count > 0)
		{
			spline = m_SplinePool.First.Value;
			m_SplinePool.RemoveFirst();

			spline.gameObject.SetActive(true);
		}
		else 
		{
			GameObject go = GameObject.Instantiate(LandscapingManager.Instance.m_BaseSpline);
			spline = go.GetComponent<Splines.SplineComputer>();
		}

		return spline;
	}

	private static void ReturnSpline(Splines.SplineComputer i_Spline)
	{
		// Once the pool already holds more than m_MaxSplinePool splines, further returns are
		// destroyed instead of pooled.
		if(m_SplinePool.Count > m_MaxSplinePool)
		{
			GameObject.Destroy(i_Spline.gameObject);
		}
		else
		{
			ReturnSplinePoints(i_Spline.GetPoints(Splines.SplineComputer.Space.World));
			i_Spline.gameObject.SetActive(false);
			m_SplinePool.AddLast(i_Spline);
		}
	}

	private static Splines.SplinePoint CreateSplinePoint(Vector3 i_Position, float i_Size = 1.0f)
	{
		return CreateSplinePoint(i_Position, i_Position, i_Size);
	}

	public static Splines.SplinePoint CreateSplinePoint(Vector3 i_Position, Vector3 i_Tangent, float i_Size = 1.0f)
	{
		Splines.SplinePoint sp;

		// A pooled point is reused as-is, but every field set below is overwritten.
		if(m_SplinePointPool.Count == 0)
		{
			sp = new Splines.SplinePoint();
		}
		else
		{
			sp = m_SplinePointPool.First.Value;
			m_SplinePointPool.RemoveFirst();
		}

		sp.position = i_Position;
        sp.tangent = sp.tangent2 =  i_Tangent;
        sp.size = i_Size;
        sp.normal = Vector3.up;
        sp.color = Color.white;

        return sp;
    }

     private static void ReturnSplinePoints(Splines.SplinePoint[] i_Points)
    {
    	foreach(Splines.SplinePoint sp in i_Points)
    	{
    		// Points are dropped once the point pool holds m_MaxPointPool entries.
    		if(m_SplinePointPool.Count < m_MaxPointPool)
    		{
    			m_SplinePointPool.AddLast(sp);
    		}
    	}
    }

	public void EraseSpline()
	{

	}

	public void Discard()
	{
		m_Discarded = true;
		// Clearing the path also resets m_IsClosed through CheckLoop.
		m_Path.Clear();
		CheckLoop();

		if(m_Spline != null)
		{
			ReturnSpline(m_Spline);
			m_Spline = null;
		}
	}

	public void FinishUpdateSpline()
	{
		m_Spline.space = Splines.SplineComputer.Space.World;
		m_Spline.transform.position = Vector3.zero;
	}

	public void StartUpdateSpline()
	{
		if(m_Spline == null)
		{
			m_Spline = GetSpline();
		}

		// The spline is moved to (1000,1000,1000) in local space while its points are rebuilt.
		// FinishUpdateSpline must follow to restore world space at the origin.
		m_Spline.space = Splines.SplineComputer.Space.Local;
		m_Spline.transform.position = Vector3.one * 1000.0f; 

		// A single cell becomes a short capsule along x. With x = 10 and m_RoundedEnd = 0.4,
		// points sit at 9.6, 9.8, 10.2 and 10.4, and the two outer points have size 0.5.
		if(m_Path.Count == 1)
		{
			Splines.SplinePoint[] points  = 
			{
				CreateSplinePoint(new Vector3(m_Path[0].worldPos.x - m_RoundedEnd, 0.0f, m_Path[0].worldPos.z), 0.5f),
				CreateSplinePoint(new Vector3(m_Path[0].worldPos.x - (m_RoundedEnd / 2.0f), 0.0f, m_Path[0].worldPos.z)),
				CreateSplinePoint(new Vector3(m_Path[0].worldPos.x + (m_RoundedEnd / 2.0f), 0.0f, m_Path[0].worldPos.z)),
				CreateSplinePoint(new Vector3(m_Path[0].worldPos.x + m_RoundedEnd, 0.0f, m_Path[0].worldPos.z), 0.5f),
			};

			m_Spline.Break();
			m_Spline.SetPoints(points, Splines.SplineComputer.Space.World);
			m_Spline.Rebuild();

			(m_Spline.GetComponent<Splines.PathGenerator>()).uvScale = new Vector2(1.0f, m_Spline.CalculateLength() * m_LengthRatio);
		}
		else if(m_Path.Count > 1)
		{
			List<Splines.SplinePoint> points = new List<Splines.SplinePoint>();

			// Interior cells get a tangent handle from their neighbours. Endpoints keep the handle
			// on the point itself unless the path is closed. A closed first cell looks back to
			// Count-2, because the last entry repeats the first.
			for(int i = 0; i < m_Path.Count; i ++)
			{
				Vector3 tangent = m_Path[i].worldPos;

				if(i == 0)
				{
					if(m_IsClosed)
						tangent = GetTangent(m_Path[m_Path.Count - 2].worldPos, m_Path[i].worldPos, m_Path[i + 1].worldPos);
				}
				else if(i == m_Path.Count - 1)
				{
					if(m_IsClosed)
						tangent = GetTangent(m_Path[i - 1].worldPos, m_Path[i].worldPos, m_Path[0].worldPos);			
				}
				else
				{
					tangent = GetTangent(m_Path[i - 1].worldPos, m_Path[i].worldPos, m_Path[i + 1].worldPos);
				}

				if(i == 1) //first dead end
				{
					points.Add(CreateSplinePoint(m_Path[i].worldPos, tangent));
				}
				else if(i == m_Path.Count - 2) // last dead end
				{
					points.Add(CreateSplinePoint(m_Path[i].worldPos, tangent));
				}
				else
				{
					points.Add(CreateSplinePoint(m_Path[i].worldPos, tangent));
				}
			}

			// An open path gains a cap m_RoundedEnd beyond each end, along the end segment, giving
			// Count+2 points. That is why the queries place cell i at (i+1)/(Count+1).
			if(!m_IsClosed)	// dead end segments 
			{
				Vector3 segment = (m_Path[0].worldPos - m_Path[1].worldPos).normalized;
				points.Insert(0, CreateSplinePoint(m_Path[0].worldPos + (segment * m_RoundedEnd), 0.5f));

				segment = (m_Path[m_Path.Count - 1].worldPos - m_Path[m_Path.Count -2].worldPos).normalized;
				points.Add(CreateSplinePoint(m_Path[m_Path.Count - 1].worldPos + (segment * m_RoundedEnd), 0.5f));
			}

			m_Spline.Break();
			m_Spline.SetPoints(points.ToArray(), Splines.SplineComputer.Space.World);

			if(m_IsClosed)
				m_Spline.Close();

			m_Spline.RebuildImmediate();

			(m_Spline.GetComponent<Splines.PathGenerator>()).uvScale = new Vector2(1.0f, m_Spline.CalculateLength() * m_LengthRatio);	

		}
	}


	/// <summary>
	/// Example: prev (0,0,0), current (1,0,0) and next (2,0,0) give a handle at (-0.6,0,0).
	/// </summary>
	private Vector3 GetTangent(Vector3 i_Prev, Vector3 i_Current, Vector3 i_Next)
	{	
		return i_Current + ((i_Prev - i_Next).normalized * m_CurveSize);
	}

	public void AddCell(GridCell i_Cell)
	{
		m_Path.Add(i_Cell);
		CheckLoop();
	}

	private void CheckLoop()
	{
		m_IsClosed = (m_Path.Count > 1) && (m_Path[0] == m_Path[m_Path.Count - 1]);
	}

	public bool Contains(GridCell i_Cell)
	{
		return(m_Path.Contains(i_Cell));
	}


	/// <summary>
	/// Samples the spline half a cell span either side of the cell. For an open 3-cell path at
	/// index 1, the slice is 0.125 and the peak is 0.5, so the samples are at 0.375 and 0.625. On
	/// closed paths, values past 0 or 1 wrap around.
	/// </summary>
	public bool GetTangentAtPoint(GridCell i_Point, ref Vector3 i_Tangent)
	{
		int index = m_Path.IndexOf(i_Point);

		if(index != -1)
		{
			double slice_min, slice_max;

			if(!m_IsClosed)
			{
				double slice = 0.5 / (m_Path.Count + 1);	

				double slice_peak = (index + 1.0) / (m_Path.Count + 1);

				slice_min = slice_peak - slice;
				slice_max = slice_peak + slice;
			}
			else
			{
				double slice = 0.5 / (m_Path.Count - 1);	

				double slice_peak = (index * 1.0) / (m_Path.Count - 1);

				slice_min = slice_peak - slice;
				slice_max = slice_peak + slice;

				//closing loop edge cases
				if(slice_min < 0.0)
					slice_min ++;

				if(slice_max > 1.0)
					slice_max --;
			}


			Vector3 min = m_Spline.EvaluatePosition(slice_min);
			Vector3 max = m_Spline.EvaluatePosition(slice_max);

			i_Tangent = max - min;

			// The tangent is negated when the neighbouring track cell lies later in the
			// pathfinder's path through this cell. The method returns false when the cell is not
			// on the path, and i_Tangent is then left unchanged.
			List<GridCell> path = GridController.Instance.GetPathFinder().PathContainsCell(i_Point);

			if(path != null && m_Path.Count > 1)
			{
				if(index < m_Path.Count - 1)
				{
					int iCurrent = path.IndexOf(i_Point);
					int iNext = path.IndexOf(m_Path[index + 1]);

					if (iNext > iCurrent) // Going towards target
					{
						i_Tangent *= -1;
					}
				}
				else
				{
					int iCurrent = path.IndexOf(i_Point);
					int iNext = path.IndexOf(m_Path[index - 1]);

					if (iCurrent > iNext) // Going towards target
					{
						i_Tangent *= -1;
					}
				}
			}

			return true;
		}

		return false;
	}

	public List<Vector3> GetPathBetweenPoints(GridCell i_Current, GridCell i_Next)
	{
		int indexCurrent = m_Path.IndexOf(i_Current);

		if(indexCurrent != -1)
		{
			int indexNext = m_Path.IndexOf(i_Next);

			if(indexNext != -1)
			{
				double iCurrent;
				double iNext;

				if(!m_IsClosed)
				{
					iCurrent = ((indexCurrent + 1.0) / (m_Path.Count + 1));
					iNext = ((indexNext + 1.0) / (m_Path.Count + 1));
				}
				else
				{
					iCurrent = (indexCurrent * 1.0) / (m_Path.Count - 1);
					iNext = (indexNext * 1.0) / (m_Path.Count - 1);
				}

				bool reverse = false;

				// Indices more than one apart are taken as the closed loop's seam. For example,
				// with 5 entries, current 3 (0.75) and next 0 evaluate 0.75 to 1.0. The reverse
				// case samples the same span and flips it.
				if(Math.Abs(indexCurrent - indexNext) > 1)
				{
					if(indexCurrent > indexNext)
					{
						iNext ++;
					}
					else
					{
						iCurrent ++;
						reverse = true;
					}
				}
				else if(indexCurrent > indexNext)
				{
					reverse = true;
				}

				// Exactly m_PathPrecision samples span the two cells.
				Vector3[] points = new Vector3[m_PathPrecision];
				List<Vector3> result = new List<Vector3>();

				if(!reverse)
				{
					m_Spline.EvaluatePositions(ref points, iCurrent, iNext);
					result.AddRange(points);
				}
				else
				{
					m_Spline.EvaluatePositions(ref points, iNext, iCurrent);
					result.AddRange(points);
				}

				if(reverse)
					result.Reverse();

				return result;
			}
		}

		return null;
	}

	/// <summary>
	/// Samples from i_Current to whichever track end lies toward i_Next. Starting at the first cell
	/// covers the whole spline forward, and starting at the last cell covers it reversed. Interior
	/// cells use index/Count as the start.
	/// </summary>
	public List<Vector3> GetSplinePath(GridCell i_Current, GridCell i_Next)
	{
		int index = m_Path.IndexOf(i_Current);

		if(index != -1)
		{
			int destIndex = m_Path.IndexOf(i_Next);

			if(destIndex != -1)
			{
				double iStart;
				double iEnd;
				int count = m_Path.Count;
				bool reverse = false;

				if(i_Current == m_Path[0])
				{
					iStart = 0;
					iEnd = 1.0;
				}
				else if(i_Current == m_Path[m_Path.Count - 1])
				{
					iStart = 1.0;
					iEnd = 0.0;
					reverse = true;
				}
				else
				{
					iStart = (index * 1.0) / m_Path.Count;

					if (destIndex > index)
					{
						iEnd = 1.0;
						// Example: Count 6, index 2 and dest 4 give a start at 0.333, an end at
						// 1.0 and 4 × 5 = 20 samples.
						count = m_Path.Count - index;
					}
					else
					{
						iEnd = 0;
						count = index;
						reverse = true;
					}
				}
					

				Vector3[] points = new Vector3[count * m_PathPrecision];

				if (!reverse)
				{
					m_Spline.EvaluatePositions(ref points, iStart, iEnd);
					return new List<Vector3>(points);
				}
				else
				{
					m_Spline.EvaluatePositions(ref points, iEnd, iStart);
					List<Vector3> reversed = new List<Vector3>(points);	
					reversed.Reverse();
					return reversed;
				}
			}
		}

		return null;
	}

	public void DrawGizmos()
	{
		Gizmos.color = Color.white * 0.5f + Color.gray * 0.5f;
		
		foreach (GridCell cell in m_Path)
		{
		 	Gizmos.DrawSphere(cell.worldPos, 0.25f);
		}
	}

	/// <summary>
	/// Paths are equal when their counts and closedness match. Open paths must match in order or
	/// fully reversed. For closed paths, each cell here must appear somewhere in the other path.
	/// </summary>
	public override bool Equals(object obj)
	{		 
		TrackPath other = (TrackPath)obj;

		bool result = other.m_Path.Count == m_Path.Count && m_IsClosed == other.m_IsClosed;

		if(result)
		{
			if(!m_IsClosed) // Check both ways
			{
				for(int i = 0; i < m_Path.Count; i ++)
				{
					if(m_Path[i] != other.m_Path[i])
					{
						result = false;
						break;
					}
				}

				if(!result)
				{
					result = true;

					for(int i = 0; i < m_Path.Count; i ++)
					{
						if(m_Path[i] != other.m_Path[m_Path.Count - i - 1])
						{
							result = false;
							break;
						}
					}
				}
			}
			else // Check every cell is contained
			{
				foreach(GridCell cell in m_Path)
				{
					if(!other.m_Path.Contains(cell))
					{
						result = false;
						break;
					}
				}
			}
		}

		return result;
	}

	public override int GetHashCode ()
	{
		return base.GetHashCode ();
	}
}

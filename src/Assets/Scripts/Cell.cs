/*
 * Integer grid coordinate used as a value type, with equality, squared distance, a text form, and
 * binary save and load through DravatroSerialization in X-then-Y order.
 */
using UnityEngine;
using DravatroSerialization;
using System.IO;

[System.Serializable]
public struct Cell : IDravatroSerializable
{
	[SerializeField]
	private	int				m_X;

	[SerializeField]
	private	int				m_Y;

	public	Cell(int i_X, int i_Y)
	{
		m_X = i_X;
		m_Y = i_Y;
	}

	public Cell(Cell i_Cell)
	{
		m_X = i_Cell.m_X;
		m_Y = i_Cell.m_Y;
	}

	public int x
	{
		get
		{
			return m_X;
		}
		set
		{
			m_X = value;
		}
	}

	public int y
	{
		get
		{
			return m_Y;
		}
		set
		{
			m_Y = value;
		}
	}

	/// <summary>
	/// Avoids a square root; e.g. (0,0) and (3,4) give 25, so compare the result against a squared
	/// radius.
	/// </summary>
	public static int SqrDistance(Cell i_A, Cell i_B)
	{
		int xDist = i_A.m_X - i_B.m_X;
		int yDist = i_A.m_Y - i_B.m_Y;
		return xDist * xDist + yDist * yDist;
	}

	public static bool operator ==(Cell i_A, Cell i_B)
	{
		return (i_A.m_X == i_B.m_X) && (i_A.m_Y == i_B.m_Y);
	}

	public static bool operator !=(Cell i_A, Cell i_B)
	{
		return (i_A.m_X != i_B.m_X) || (i_A.m_Y != i_B.m_Y);
	}

	public override bool Equals(object obj)
	{
		// Casts directly, so obj must be a boxed Cell.
		Cell other = (Cell)obj;
		return m_X == other.m_X && m_Y == other.m_Y;
	}

	public override int GetHashCode()
	{
		return m_X.GetHashCode() * m_Y.GetHashCode();
	}

	public override string ToString()
	{
		return "Cell {" + m_X.ToString() + " : " + m_Y.ToString() + "}";
	}

	public IDravatroSerializable		ReadBinary(BinaryReader aInput)
	{
		// Reads must stay in the same order as WriteBinary. This mutates the struct it is called
		// on, and the returned interface is a boxed copy of it.
		DravatroSerializer<int>.Read(aInput, ref m_X, false);
		DravatroSerializer<int>.Read(aInput, ref m_Y, false);
		return (this);
	}

	public void					WriteBinary(BinaryWriter aOutput)
	{
		DravatroSerializer<int>.Write(aOutput, m_X, false);
		DravatroSerializer<int>.Write(aOutput, m_Y, false);
	}
}

/*
 * Serializable throw pattern: a name, difficulty flags, and a grid of target kinds stored row by
 * row in a flat array of Row.Size × Column.Size cells. The indexer and GetElem map a row and
 * column to their cell.
 */
using System;
using UnityEngine;

[Serializable]
public class PatternElem
{
	public enum Row
	{
		Down,
		Mid,
		High,
		Size
	}

	public enum Column
	{
		ExtremLeft,
		Left,
		Center,
		Right,
		ExtremRight,
		Size
	}

	public enum BladeToCutElem
	{
		None,
		Chicken,
		SuperChicken,
		Duck,
		Size
	}

	[Flags]
	public enum Difficulty
	{
		EASY = 1,
		MEDIUM = 2,
		HARD = 4,
	}

	public string Name { get { return m_PatternName; } }

	public Difficulty difficulty { get { return m_PatternDifficulty; } }

	public BladeToCutElem this[Row row, Column column]
	{
		get
		{
			// Row-major layout: the Mid row and Right column give 3 + 1 × 5 = index 8.
			return m_PatternElems[(int)column + ((int)row * (int)Column.Size)];
		}
		set
		{
			m_PatternElems[(int)column + ((int)row * (int)Column.Size)] = value;
		}
	}

	[SerializeField]
	private string m_PatternName = null;

	[SerializeField]
	private Difficulty m_PatternDifficulty = Difficulty.EASY;

	[SerializeField]
	private BladeToCutElem[] m_PatternElems = new BladeToCutElem[(int)Column.Size * (int)Row.Size];

	public BladeToCutElem GetElem(Row row, Column column) { return this[row, column]; }
}

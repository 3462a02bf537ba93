/*
 * Assigns each ship of a fleet a cell in a square grid and turns that cell into a scaled, rotated
 * offset around the fleet centre. Init sizes the grid to the smallest square that holds the ship
 * count and fills it with a shuffled permutation of indices. When the grid grows and some indices
 * are to be kept, the old grid is centred in the new one and indices below the preserve count keep
 * their cells; every other cell gets a shuffled fresh index. GetShipPos scans for an index and
 * converts its row and column to a position, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class FleetShipMatrix
{
    /// <summary>
    /// Holds a ship index per cell; stays null, with column_count 0, until an Init with at least
    /// one ship.
    /// </summary>
    private int[,] ship_matrix = null;
    private int column_count = 0;

    private Quaternion quaternion;
    private float scale = 1f;
    private float angle = 30;

    public void Init(int _ship_count, float _scale, int _preserve_ship_count)
    {
        // The preserve count is clamped to the current number of cells. On the first call
        // column_count is 0, so it becomes 0 and a fresh grid is built.
        if (_preserve_ship_count > column_count * column_count)
            _preserve_ship_count = column_count * column_count;

        int col_count = 0;
        // Smallest side whose square holds the ships: 5 ships give 3 (9 cells), 9 ships give 3, 0
        // ships give 0.
        while(col_count * col_count < _ship_count)
        {
            ++col_count;
        }

		// The grid is rebuilt only when the side length changes. An Init with the same side, or
		// with zero ships, keeps the existing layout and only updates scale and rotation.
		if( column_count < col_count || column_count > col_count ) {
			if( col_count > 0) {
				// When shrinking with a preserve count, the larger grid is left exactly as it is.
				if(_preserve_ship_count > 0 && column_count > col_count) {
                    //컬럼 수가 더 클 경우: 기존 값 유지, 나머지 shuffle로 채우기
                    //do nothing
                }
                else if(_preserve_ship_count > 0 && column_count < col_count) {
                    //컬럼 수가 더 작을 경우: 기존 값 유지, merge 한 후 나머지는 shuffle로 채우기
                    int column_count_diff = col_count - column_count;
                    // The growth is rounded up to an even number so the old grid sits exactly
                    // centred, with diff_half new rows and columns on each side. For example,
                    // growing from 3 to 4 becomes 3 to 5, adding one ring.
                    if (column_count_diff % 2 == 1) column_count_diff++;
                    int diff_half = column_count_diff / 2;
                    col_count = column_count + column_count_diff;
                    int[,] temp_ship_matrix = new int[col_count, col_count];

                    List<int> shuffle_pool = new List<int>();

                    int i, j;
                    // Fresh indices start at the preserve count and rise by one for each cell not
                    // kept. Kept cells hold indices below the preserve count, and every other cell
                    // draws from the ones after it.
                    int next_ship_index = _preserve_ship_count;
                    for (i = 0; i < col_count; i++)
                    {
                        int di = i - diff_half;
                        for (j = 0; j < col_count; j++)
                        {
                            int dj = j - diff_half;
                            if (di >= 0 && di < column_count && dj >= 0 && dj < column_count)
                            {
                                int old_value = ship_matrix[di, dj];
                                // An old cell whose index is at or above the preserve count gives
                                // up that index and is refilled from the pool like a new cell.
                                if (old_value >= _preserve_ship_count) {
                                    temp_ship_matrix[i, j] = -1;
                                    shuffle_pool.Add(next_ship_index++);
                                } else {
                                    temp_ship_matrix[i, j] = old_value;
                                }
                            }
                            else
                            {
                                temp_ship_matrix[i, j] = -1;
                                shuffle_pool.Add(next_ship_index++);
                            }
                        }
                    }

                    // The pool is shuffled and then dealt into the cells marked -1 in row-major
                    // order. One pool entry was added per marked cell, so the counts match
                    // exactly.
                    shuffle_pool.Shuffle(5);

                    int shuffle_count = 0;
                    for (i = 0; i < col_count; i++)
                    {
                        for (j = 0; j < col_count; j++)
                        {
                            if (temp_ship_matrix[i, j] == -1)
                            {
                                temp_ship_matrix[i, j] = shuffle_pool[shuffle_count++];
                            }
                        }
                    }

                    column_count = col_count;
                    ship_matrix = new int[col_count, col_count];
                    for (i = 0; i < col_count; i++)
                    {
                        for (j = 0; j < col_count; j++)
                        {
                            ship_matrix[i, j] = temp_ship_matrix[i, j];
                        }
                    }
                }
                else {
                    //새로 만들기
                    column_count = col_count;
                    // A new grid holds a shuffled permutation of 0 to side² - 1. Indices beyond
                    // the ship count also occupy cells and act as gaps in the formation.
                    ship_matrix = new int[column_count, column_count];

                    List<int> shuffle_pool = new List<int>();
                    for (int i = 0, imax = column_count * column_count; i < imax; ++i) {
                        shuffle_pool.Add(i);
                    }
                    shuffle_pool.Shuffle(5);

                    int shuffle_count = 0;
                    for (int i = 0; i < column_count; i++)
                    {
                        for (int j = 0; j < column_count; j++)
                        {
                            ship_matrix[i, j] = shuffle_pool[shuffle_count++];
                        }
                    }
                }
            }
        }


        scale = _scale;
        // Rotation of angle degrees (30) about the z axis, applied to every offset in GetShipPos.
        quaternion = Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
    }

    public void GetShipPos(int _ship_index, out Vector3 _ship_pos)
    {
        // Indices at or beyond the cell count skip the scan and, like indices not found, get
        // Vector3.zero.
        if (column_count * column_count > _ship_index)
        {
            for (int i = 0; i < column_count; i++)
            {
                for (int j = 0; j < column_count; j++)
                {
                    if (ship_matrix[i, j] == _ship_index)
                    {
                        // Cell coordinates are centred on zero: in a 3x3 grid, row 0 and column 2
                        // give (-1, 1). That offset is then scaled and rotated 30 degrees.
                        Vector3 ship_pos = new Vector3(i - (column_count - 1) * 0.5f, j - (column_count - 1) * 0.5f, 0f);
                        ship_pos *= scale;
                        _ship_pos = quaternion * ship_pos;
                        return;
                    }
                }
            }
        }

        _ship_pos = Vector3.zero;
    }
}

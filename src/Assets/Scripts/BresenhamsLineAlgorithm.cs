/*
 * Returns the grid cells on the segment between two endpoints, both included. Steep lines swap
 * axes so the loop steps one cell per unit along the longer axis. Cells come out from the lower to
 * the higher coordinate on that axis, so they may be reversed relative to the input.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BresenhamsLineAlgorithm
{
    public static List<Cell> GetPointsOnLine(int x0, int y0, int x1, int y1)
    {
        List<Cell> points = new List<Cell>();

        bool swap = Mathf.Abs(y1 - y0) > Mathf.Abs(x1 - x0);

        if (swap)
        {
            int tmp = x0;
            x0 = y0;
            y0 = tmp;

            tmp = x1;
            x1 = y1;
            y1 = tmp;
        }

        if (x0 > x1)
        {
            int tmp = x0;
            x0 = x1;
            x1 = tmp;

            tmp = y0;
            y0 = y1;
            y1 = tmp;
        }

        int dx = x1 - x0;
        int dy = Mathf.Abs(y1 - y0);

        // Integer error term. For example, (0,0) to (4,2) gives dx 4 and dy 2, producing cells
        // (0,0), (1,0), (2,1), (3,1), (4,2).
        int error = dx / 2;
        int yStep = y0 < y1 ? 1 : -1;

        int y = y0;

        for (int x = x0; x <= x1; ++x)
        {
            points.Add(new Cell(swap ? y : x, swap ? x : y));

            error -= dy;
            if (error < 0)
            {
                y += yStep;
                error += dx;
            }
        }

        return points;
    }
}

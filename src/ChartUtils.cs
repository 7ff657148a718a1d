/*
 * Draws a bar chart of the rows of data, one bar per row, evenly spaced across the rect and scaled
 * so the tallest bar fills 90% of the rect height.
 */
using UnityEngine;
using System;

public class ChartUtils {

	public static void DrawDateBasedChart(Rect rect, object[][] data, int yDataIndex)
	{
		var yMax = 0;

		if (data.GetLength(0) == 0) return;

		for (int i = 0; i < data.GetLength(0); i++) {
			var y = (int) data[i][yDataIndex];
			if (y > yMax) {
				yMax = y;
			}
		}

		// Each bar's width is an equal share of the rect; e.g. 10 rows in a 200-pixel rect give
		// 20-pixel bars.
		float step = rect.width / data.GetLength(0);

		float koef = rect.height * 0.9f / (float)yMax;

		for (int i = 0; i < data.GetLength(0); i++) {
			DateTime x = (DateTime) data[i][0];
			int y  = (int) data[i][yDataIndex];
			float h = y * koef;

			GUI.DrawTexture(new Rect(rect.x + i * step, rect.yMax - h, step, h), UIUtils.WhiteTexture);
		}
	}

}

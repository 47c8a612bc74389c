/*
 * Loads a semicolon- or tab-separated table from a path or URL as a coroutine and turns each data
 * row into a dictionary keyed by the header names, with numbers read in German format. List stays
 * null until the download has been split into rows, so callers can poll it to see when loading is
 * done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Globalization;
using System;

public class EcoItemElementCalcInfo
{
    public List<Dictionary<string, object>> List { get { return list; } }

    private List<Dictionary<string, object>> list;

    private string filePath;

    static string cellSplits = @";|\t";
    static string lineSplits = @"\r\n|\n\r|\n|\r";
    static NumberStyles style = NumberStyles.AllowDecimalPoint;
    static CultureInfo culture = CultureInfo.CreateSpecificCulture("de-DE");

    public EcoItemElementCalcInfo(string _filePath)
    {
        filePath = _filePath;
    }

    public IEnumerator loadAndParseTBLAsync()
    {
        WWW data = new WWW(filePath);
        yield return data;

        string[] lines = Regex.Split(data.text, lineSplits);
        data.Dispose();
        if (lines.Length > 1)
        {
            // The second line holds the column names and data starts at the fourth, so the first
            // and third lines are skipped; with fewer than two lines, List stays null.
            string[] header = Regex.Split(lines[1], cellSplits);
            list = new List<Dictionary<string, object>>();

            for (int j = 3; j < lines.Length; j++)
            {
                string[] rowCells = Regex.Split(lines[j], cellSplits);
                if (rowCells.Length == 0 || lines[j].Length == 0)
                {
                    continue;
                }
                Dictionary<string, object> cellEntry = new Dictionary<string, object>();
                for (int i = 0; i < header.Length && i < rowCells.Length; i++)
                {
                    string cell = rowCells[i];
                    object cellValue = cell;
                    // An empty cell is parsed as 0, so it ends up as the int 0 rather than an
                    // empty string.
                    if (cell.Equals(""))
                    {
                        cell = "0";
                    }
                    // With de-DE and only AllowDecimalPoint, 3,0 gives the int 3, 3,5 gives the
                    // float 3.5, and a minus sign or a dot separator leaves the text as a string.
                    if (int.TryParse(cell, style, culture, out int num))
                    {
                        cellValue = num;
                    }
                    else
                    {
                        if (float.TryParse(cell, style, culture, out float numF))
                        {
                            cellValue = numF;
                        }
                    }

                    cellEntry[header[i]] = cellValue;
                }
                list.Add(cellEntry);
            }
        }
    }
}

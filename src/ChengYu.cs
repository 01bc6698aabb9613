/*
 * Holds one idiom's text fields and builds a scrambled answer-option string from the idiom's
 * characters plus filler characters taken from the shared Global.g_confuseStr, reordered by the
 * shared Global.g_randomArr helper.
 */
using UnityEngine;
using System;

public class ChengYu
{
    public string Name;
    public string Mean;
    public string Chuchu;
    public string PinYin;
    public bool bFinished;

    public ChengYu()
    {
        bFinished = false;
    }

    public string genOptStrs(int allStrNum)
    {
        string result = "";
        string AllStr = this.Name;

        // If allStrNum is at most Name.Length, the loop adds no filler.
        int iValue = allStrNum - this.Name.Length;
        // Range on ints excludes 2000, giving offsets 0 to 1999, so g_confuseStr must hold at
        // least 1999 + iValue characters.
        var iPlus = UnityEngine.Random.Range(0, 2000);

        for (int i = 0; i < iValue; i++)
        {
            AllStr += Global.g_confuseStr.Substring(iPlus + i, 1);
        }

        int iLen = AllStr.Length;
        int[] arrOut = new int[iLen];
        for (int i = 0; i < iLen; i++)
        {
            arrOut[i] = i;
        }

        Global.g_randomArr(ref arrOut, iLen);

        for (int i = 0; i < iLen; i++)
        {
            result += AllStr.Substring(arrOut[i], 1);
        }

        return result;
    }
}

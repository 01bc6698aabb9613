/*
 * Parses a task of one of four kinds from string fields and then checks progress against game
 * state. readTask must run first; depending on the kind, it fills the related name list, the
 * target count or the patch item list. One checkTask overload judges patch tasks from box objects,
 * marking matching patch items finished. The other overload appends names to m_finishCYList and
 * compares its count with a target. Nothing is ever cleared, so lists and counts accumulate across
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class Task  {

    public enum TASK_TYPE {
        RELATED = 0,
        CY_NUM = 1,
        PATCH = 2,
        TREASURE = 3,
    };
    public string m_taskDesc;
    public TASK_TYPE m_taskType;
    public List<string> m_relatedCYList = new List<string>();
    public int m_cyNum;
    public List<Patch_Item> m_patchItemList = new List<Patch_Item>();

    public List<string> m_finishCYList = new List<string>();

    /// <summary>
    /// Lists are appended to, not reset, so a second call adds to earlier entries. An unknown
    /// taskType leaves m_taskType at its default, RELATED, with an empty list.
    /// </summary>
    public void readTask(string taskDesc, string taskType, string taskValue) {
        m_taskDesc = taskDesc;
         if(taskType == "related") {
            m_taskType = TASK_TYPE.RELATED;
            // "a,b" yields two names; an empty value yields one empty name.
            string[] cyList = taskValue.Split(',');
            for(int i=0; i<cyList.Length; i++) {
                m_relatedCYList.Add(cyList[i]);
            }                      
        } else if(taskType == "cy_num") {
            m_taskType = TASK_TYPE.CY_NUM;
            // int.Parse throws on a value that is not a plain integer.
            m_cyNum = int.Parse(taskValue);
        } else if(taskType == "patch") {
            m_taskType = TASK_TYPE.PATCH;
            // Commas are dropped and every '1' becomes an item at its position, so "0,1,1" gives
            // items at 1 and 2. Positions are read as row-major cell indexes, matching the y *
            // GRID_W + x computed in checkTask.
            string newTaskValue = taskValue.Replace(",", "");
            for(int j=0; j<newTaskValue.Length; j++) {
                if(newTaskValue[j] == '1') {
                    Patch_Item patchItem = new Patch_Item();
                    patchItem.posIndex = j;
                    patchItem.bFinish = false;
                    m_patchItemList.Add(patchItem);
                }
            }
        } else if(taskType == "treasure") {
            // No value is read, and both checkTask overloads return false for this kind.
            m_taskType = TASK_TYPE.TREASURE;
        }
    }

    //检测补丁任务是否完成
    public bool checkTask(List<GameObject> cyBoxes) {
        if(m_taskType == TASK_TYPE.PATCH) {
            for(int i=0; i<cyBoxes.Count; i++) {
                // A cell counts as patched when the box's parent has an active child named
                // "patch".
                if(cyBoxes[i].transform.parent.Find("patch").gameObject.activeSelf) {
                    // Row-major index; for a width of 8, cell (3,2) gives 2 * 8 + 3 = 19.
                    int posIndex = (int)cyBoxes[i].GetComponent<Box>().m_posIndex.y * GM_XXL.GRID_W + (int)cyBoxes[i].GetComponent<Box>().m_posIndex.x;
                    //找到一样的posIndex
                    for(int j=0; j<m_patchItemList.Count; j++) {
                        if(m_patchItemList[j].posIndex == posIndex) {
                            // The flag is never reset, so a cell stays counted once it has been
                            // seen patched.
                            m_patchItemList[j].bFinish = true;
                        }
                    }
                }
            }

            // Every required cell must be finished; an empty patch list yields true.
            for(int i=0; i<m_patchItemList.Count; i++) {
                if(!m_patchItemList[i].bFinish) {
                    return false;
                }
            }
            return true;

        }

        return false;
    }


    //检测成语基础任务是否完成
    public bool checkTask(List<ChengYu> cyList, string cyName) {
        if(m_taskType == TASK_TYPE.RELATED) {
            for(int i=0; i<m_relatedCYList.Count; i++) {
                string taskCYName = m_relatedCYList[i];
                for(int j=0; j<cyList.Count; j++) {
                    // cyName is added once for each finished cyList entry that shares its name and
                    // is also on the related list.
                    if(taskCYName == cyList[j].Name
                        && taskCYName == cyName
                        && cyList[j].bFinished
                        ) {
                        m_finishCYList.Add(cyName);
                    }
                }
                
            }
            // Equality, so with 3 related names only a count of exactly 3 succeeds.
            if(m_finishCYList.Count == m_relatedCYList.Count) {
                return true;
            } else {
                return false;
            }
        } else if(m_taskType == TASK_TYPE.CY_NUM) {
            // Every call counts, whatever the name; only the call that brings the count exactly to
            // m_cyNum returns true.
            m_finishCYList.Add(cyName);
            if(m_finishCYList.Count == m_cyNum) {
                return true;
            } else {
                return false;
            }
        } else if(m_taskType == TASK_TYPE.PATCH) {
            m_finishCYList.Add(cyName);
            if(m_finishCYList.Count == m_cyNum) {
                return true;
            } else {
                return false;
            }
        }

        // Treasure tasks and unmatched kinds land here.
        return false;
    }

}

/*
 * Pairs a token string with one of four types and maps that type to its sprite name; the game
 * object and list fields are left for callers to fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class LingPai_FHL
{
    public enum LingPaiType
    {
        TYPE_NORMAL = 0,
        TYPE_ICE = 1,
        TYPE_THROUGH = 2,
        TYPE_DEFENSE = 3,
    };

    public LingPaiType m_type;
    public string m_lingStr;
    public GameObject m_groupContent;
    public GameObject m_lingObj;
    
    public List<GameObject> m_lingList = new List<GameObject>();
    
    public LingPai_FHL(string ling,LingPaiType type){
    	m_lingStr = ling;
    	m_type = type;
    }
    public string getPicNameByType(){
    	string picName = "";
    	if(m_type == LingPaiType.TYPE_NORMAL){
    		picName = "qi_normal";
    	}
    	else if( m_type == LingPaiType.TYPE_ICE){
    		picName = "qi_ice";
    	}
    	else if( m_type == LingPaiType.TYPE_THROUGH){
    		picName = "qi_through";
    	}
    	else if( m_type == LingPaiType.TYPE_DEFENSE){
    		picName = "qi_defense";
    	}
    	// Any value outside the four named types returns an empty name.
    	return picName;
    }
    
}

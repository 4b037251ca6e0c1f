/*
 * Unity component storing a potency value, a linked skill asset and a stat fraction.
 */
using UnityEngine;

public class SkillObject : MonoBehaviour 
{
	public int _potencyValue;
	public ScriptableSkill _scriptSkill = null;
	[Range(0f, 1f)]
	public float _percentageOfStatUsed = 1f;
}

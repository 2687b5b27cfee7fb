/*
 * Unlocks the gate by comparing the boat's weight to m_requiredWeight. GreaterThan and LessThan
 * both include equality, so a weight of 2 against 2 unlocks either way. Equals needs an exact
 * float match.
 */
using UnityEngine;

public class WeightGateTrigger : GateTrigger {

	[SerializeField]
	private Boat m_boat;
	[SerializeField]
	private float m_requiredWeight = 2.0f;
	[SerializeField]
	private ComparisonType m_compType = ComparisonType.GreaterThan;

	void Reset(){
		m_shape = TriggerShape.Box;
		m_triggerColor = LOCKED_COLOR;
	}

	protected override void CheckGate(){
		switch(m_compType){
		case ComparisonType.GreaterThan:
			Unlocked = m_boat.Weight >= m_requiredWeight;
			break;
		case ComparisonType.LessThan:
			Unlocked = m_boat.Weight <= m_requiredWeight;
			break;
		case ComparisonType.Equals:
			Unlocked = m_boat.Weight == m_requiredWeight;
			break;
		}
	}

}

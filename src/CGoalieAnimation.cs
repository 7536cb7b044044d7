/*
 * Renames the goalie's clips once in Awake to the state names the goalie controller plays.
 */
using UnityEngine;

class CGoalieAnimation : CCharacterAnimation {

	void Awake () {
		AnimationReNaming ();
	}
	
	/// <summary>
	/// After renaming, each clip is found only by its new name: IDLE, WALK_BACK or a DEFENCE_ name.
	/// </summary>
	void AnimationReNaming()
	{
		animation["front_stand"].name = "IDLE";
		animation["frontback_walk"].name = "WALK_BACK";
		
		// LEFT
		animation["butterfly_left_defense"].name = "DEFENCE_LEFT";
		animation["left_sliding"].name = "DEFENCE_LEFT_DOWN";
		animation["left_up_defense"].name = "DEFENCE_LEFT_UP";
		
		// RIGHT
		animation["butterfly_right_defense"].name = "DEFENCE_RIGHT";
		animation["right_sliding"].name = "DEFENCE_RIGHT_DOWN";
		animation["right_up_defense"].name = "DEFENCE_RIGHT_UP";
		
		// CENTER
		animation["center_defense"].name = "DEFENCE_CENTER";
		animation["center_up_defense"].name = "DEFENCE_CENTER_UP";
		animation["front_defense"].name = "DEFENCE_CENTER_DOWN";
	}
}

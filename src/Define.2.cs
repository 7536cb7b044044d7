/*
 * Shared enums for touch and input phases, shot direction and grading, and the states of the game,
 * camera, pages, machine, puck, play sequence and ranking tabs.
 */
using UnityEngine;

public enum TOUCH_STATE
{
	TS_NONE = 0,
	TS_ON,
	TS_DOWN,
	TS_DOWNED,
	TS_UP,
}

public enum INPUT_STATE
{
	NO_TOUCH = 0,
	DOWN,
	DOWNED,
	UP,
}

/// <summary>
/// The tens digit is the column (1 left, 2 center, 3 right) and the units digit is the row (1 up, 2
/// level, 3 down), e.g. RIGHT_DOWN is 33.
/// </summary>
public enum eSHOOT_DIRECTION
{
	LEFT_UP		= 11,
	LEFT		= 12,
	LEFT_DOWN	= 13,
	CENTER_UP	= 21,
	CENTER		= 22,
	CENTER_DOWN	= 23,
	RIGHT_UP	= 31,
	RIGHT		= 32,
	RIGHT_DOWN	= 33,
}

public enum eSHOOT_LEVEL
{
	PERFECT		= 0,
	GOOD,
	BAD,
	FAIL,
}

public enum eGAME_STATE
{
	LODING	= 0,
	OPENING,
	COUNT,
	PLAY,
	SCORE,
	PAUSE,
	TIMEOVER,
	GO_RESULT,
}

public enum eCAMERA_STATE
{
	PLAY	= 0,
	SHOOT,
	SCORE,
	OPENING,
}

public enum ePAGE_STATE
{
	NONE	= 0,
	NEXT,
	PREV,
}

public enum eMACHINE_STATE
{
	ON	= 0,
	OFF,
}

public enum ePUCK_STATE
{
	READY	= 0,
	PASS_TO_PLAYER,	
	PREV_SHOOT,		
	SHOOT,
	MOVE,
}

public enum ePLAY_STATE
{
	NONE	= 0,
	SHOW_PASS_POINT,
	WAIT_PASS,
	PASS,
	END,
}

public enum eRANKING_STATE
{
	LOCAL = 0,
	DAILY,
	COUNTRY,
	WORLD,
}

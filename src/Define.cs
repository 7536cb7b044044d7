/*
 * Holds the shared tables the rest of the game reads: wire-format sizes and offsets used by
 * PacketMsg and NetManager, request kind bytes, tuning numbers for movement, shooting, timing and
 * scoring, nation codes, sound indices, prompt strings and goal target points. Fields declared
 * const are fixed at compile time, so they can appear in switch case labels, as the rank-list
 * handler uses them. The static fields are ordinary mutable values, so any code may change them at
 * runtime and every reader then sees the new value.
 */
using UnityEngine;

/// <summary>
/// Every member is const or static, so it is reached through the class name and no instance is
/// needed.
/// </summary>
internal class Define
{
    /// <summary>
    /// Bytes before the payload. PacketMsg.GetSize adds this to the two-byte length at offset 0,
    /// and every Write and Read offsets its cursor by it, so payload data starts at offset 10. A
    /// message carrying a 9-byte payload therefore occupies 19 bytes.
    /// </summary>
    public const uint MSG_HEADER_SIZE = 10;

    /// <summary>
    /// NetManager uses this twice: CheckMessage stops when more than this many bytes are buffered,
    /// and ReceiveProcess stops when a message size equals it.
    /// </summary>
    public const uint MSG_INVALID_MSG = 0xFFFF;
    /// <summary>
    /// This sizes each PacketMsg buffer, caps the message size CheckMessage accepts and sets the
    /// receive window WaitForData asks for, so changing it changes all three together.
    /// </summary>
    public const uint MSG_DEFAULT_SIZE = 4096;
    /// <summary>
    /// GetID reads the two-byte message ID here, leaving byte 2 free for the encryption flag. SetID
    /// writes to a literal offset 3, so the two must be changed together.
    /// </summary>
    public const int MSG_ID_OFFSET = 3;

    /// <summary>
    /// Connect-kind byte sent in the connect request; Disconnect sends NET_DISCONNECT before it
    /// closes the socket.
    /// </summary>
    public const byte NET_DISCONNECT = 0x00;
    public const byte NET_CONNECT = 0x01;

    /// <summary>
    /// Rank-list kind byte, sent with the request and read back in the reply. OnCS_OT_RANKLIST_ACK
    /// uses these as case labels to pick its message names, which is why they must stay const.
    /// </summary>
    public const byte RANKLIST_NATION = 1;
    public const byte RANKLIST_TOTAL = 2;
    public const byte RANKLIST_DAILY = 3;

    public const byte RANK_LOAD = 0;
    public const byte RANK_SAVE = 1;

    /// <summary>
    /// Reference screen size of 800 by 480.
    /// </summary>
    public static float SCREEN_WIDTH = 800;
    public static float SCREEN_HEIGHT = 480;

    public static float CHARACTER_MAX_SPEED = 18.0f;        //캐릭터 최대 속도
    public static float CHARACTER_ACCELATION = 15.0f;        //캐릭터 가속
    public static float CHARACTER_ROTATION_SPEED = 720.0f;   //캐릭터 회전 속도

    /// <summary>
    /// The three distance thresholds rise 5, 9, 12 in the same order as the PERFECT, GOOD, BAD
    /// names.
    /// </summary>
    public static float DISTANCE_PERFECT = 5.0f;

    public static float DISTANCE_GOOD = 9.0f;
    public static float DISTANCE_BAD = 12.0f;
    
    public static float PUCK_PASS_SPEED = 40.0f;             //패스 속도
    public static float PUCK_SHOOT_SPEED = 90.0f;            //슈팅 속도
    
    /// <summary>
    /// TIME_LIMITE_MINIMUM carries the same comment as TIME_LIMITE but holds half its value: 30
    /// seconds against 60.
    /// </summary>
    public static float TIME_OVER_WAIT = 3.0f;              //시간 제한에 걸렸을 때, 퍽이나 포인터를 멈추게 한다.
    public static float TIME_LIMITE = 60.0f;                //초단위의 경기 시간
    public static float TIME_LIMITE_MINIMUM = 30.0f;        //초단위의 경기 시간

    public static float CHANCE_GOOD = 0.7f;                 //골대의 길이를 분모로 잡고 골대가운데(0.5)를 기준으로 좌우로 70%는 PERFECT
    public static float CHANCE_BAD = 0.5f;                  //골대의 길이를 분모로 잡고 골대가운데(0.5)를 기준으로 좌우로 50%는 BAD
    public static float CHANCE_SPECIAL_PUCK = 0.15f;        //특별 아이템 퍽의 출현 확률 (15%)
    
    /// <summary>
    /// The base distance of 15 lies inside the 10 to 30 range set by the minimum and maximum.
    /// </summary>
    public static float PUCK_REGEN_DISTANCE_MIN = 10.0f;    //퍽이 새로 생성되는 최단 거리
    public static float PUCK_REGEN_DISTANCE_MAX = 30.0f;    //퍽이 새로 생성되는 최대 거리
    public static float PUCK_REGEN_DISTANCE_BASE = 15.0f;    //퍽이 새로 생성되는 초기 거리
    
    /// <summary>
    /// SCORE_HIT and SCORE_PERFECT both award 100, so they stay equal unless one of them is
    /// changed.
    /// </summary>
    public static int SCORE_HIT = 100;                  //골대를 맞춘 경우
    public static int SCORE_PERFECT = 100;              //골대의 length * 0.3 앞에서 슛을 할 경우
    public static int SCORE_GOOD = 70;                  //골대의 length * 0.3 뒤에서 슛을 할 경우
    public static int SCORE_BAD = 50;                   //골대의 length * 0.5 앞에서 슛을 할 경우

    /// <summary>
    /// Goal-type codes 0 to 2, compared as plain ints rather than as an enum.
    /// </summary>
    public static int GOALIN = 0;                       // 득점 타입
    public static int TIME_PLUS = 1;                    // 득점 타입
    public static int POINT_PLUS = 2;                   // 득점 타입

    /// <summary>
    /// Nation codes run from 0 to 54 with no gaps, 55 in all, so a new nation would take 55. The
    /// network requests take the nation code as a uint, so these int values need a cast when they
    /// are sent.
    /// </summary>
    public static int NATION_CODE_GH = 0;               //GHANA
    public static int NATION_CODE_GR = 1;               //GREECE
    public static int NATION_CODE_ZA = 2;               //SOUTH_AFRICA
    public static int NATION_CODE_NL = 3;               //NETHERLANDS
    public static int NATION_CODE_NO = 4;               //NORWAY
    public static int NATION_CODE_NZ = 5;               //NEW_ZEALAND
    public static int NATION_CODE_NI = 6;               //NIGERIA
    public static int NATION_CODE_TW = 7;               //TAIWAN
    public static int NATION_CODE_KR = 8;               //KOREA
    public static int NATION_CODE_DK = 9;               //DENMARK
    public static int NATION_CODE_DE = 10;              //GERMANY
    public static int NATION_CODE_LV = 11;              //LATVIA
    public static int NATION_CODE_RU = 12;              //RUSSIA
    public static int NATION_CODE_RO = 13;              //ROMANIA
    public static int NATION_CODE_LU = 14;              //LUXEMBOURG
    public static int NATION_CODE_LT = 15;              //LITHUANIA
    public static int NATION_CODE_MX = 16;              //MEXICO
    public static int NATION_CODE_MT = 17;              //MALTA
    public static int NATION_CODE_US = 18;              //UNITED_STATES
    public static int NATION_CODE_BE = 19;              //BELGIUM
    public static int NATION_CODE_BG = 20;              //BULGARIA
    public static int NATION_CODE_BR = 21;              //BRAZIL
    public static int NATION_CODE_CY = 22;              //CYPRUS
    public static int NATION_CODE_SN = 23;              //SENEGAL
    public static int NATION_CODE_SE = 24;              //SWEDEN
    public static int NATION_CODE_CH = 25;              //SWITZERLAND
    public static int NATION_CODE_ES = 26;              //SPAIN
    public static int NATION_CODE_SK = 27;              //SLOVAKIA
    public static int NATION_CODE_SI = 28;              //SLOVENIA
    public static int NATION_CODE_SG = 29;              //SINGAPORE
    public static int NATION_CODE_AR = 30;              //ARGENTINA
    public static int NATION_CODE_IS = 31;              //ICELAND
    public static int NATION_CODE_IE = 32;              //IRELAND
    public static int NATION_CODE_EE = 33;              //ESTONIA
    public static int NATION_CODE_GB = 34;              //UNITED_KINGDOM
    public static int NATION_CODE_AU = 35;              //AUSTRALIA
    public static int NATION_CODE_AT = 36;              //AUSTRIA
    public static int NATION_CODE_UA = 37;              //UKRAINE
    public static int NATION_CODE_IL = 38;              //ISRAEL
    public static int NATION_CODE_IT = 39;              //ITALY
    public static int NATION_CODE_IN = 40;              //INDIA
    public static int NATION_CODE_JP = 41;              //JAPAN
    public static int NATION_CODE_CZ = 42;              //CZECH_REPUBLIC
    public static int NATION_CODE_CM = 43;              //CAMEROON
    public static int NATION_CODE_CA = 44;              //CANADA
    public static int NATION_CODE_KE = 45;              //KENYA
    public static int NATION_CODE_CI = 46;              //IVORY_COAST
    public static int NATION_CODE_TH = 47;              //THAILAND
    public static int NATION_CODE_PT = 48;              //PORTUGAL
    public static int NATION_CODE_PL = 49;              //POLAND
    public static int NATION_CODE_FR = 50;              //FRANCE
    public static int NATION_CODE_FI = 51;              //FINLAND
    public static int NATION_CODE_PH = 52;              //PHILIPPINES
    public static int NATION_CODE_HU = 53;              //HUNGARY
    public static int NATION_CODE_HK = 54;              //HONG_KONG

    /// <summary>
    /// Sample rate in hertz for background music.
    /// </summary>
    public static ulong SOUND_SAMPLE = 44100;                   //BGM Sample Rate
    /// <summary>
    /// BGM indices 0 to 2 and the effect and voice indices 0 to 15 below are separate numberings
    /// that both start at 0. A value therefore names a clip only together with the list it belongs
    /// to.
    /// </summary>
    public static byte BGM_MAIN = 0;                            //E_ENDING_8_PUCK.ogg
    public static byte BGM_PLAY = 1;                            //E_PUCK_TOUCH.ogg
    public static byte BGM_RESULT = 2;                          //E_the_frog_prince.ogg
    public static byte SOUND_COUNT = 0;                         //C_GetReady_01.ogg
    public static byte SOUND_COUNT_END = 1;                     //C_Whistle.ogg
    public static byte SOUND_TIME_OVER = 2;                     //C_TimeOver.ogg
    public static byte SOUND_CLICK_01 = 3;                      //UI_Click_01.ogg
    public static byte SOUND_SHOOT = 4;                         //E_Shot.ogg
    public static byte SOUND_SWING = 5;                         //E_Swing_01.ogg
    public static byte MENT_GAMEOVER = 6;                       //C_GameOver.ogg
    public static byte MENT_BADGOAL = 7;                        //C_BadGoal_01_New.ogg
    public static byte MENT_GOODGOAL = 8;                       //C_GoodGoal_01_MG.ogg
    public static byte MENT_PERFECTGOAL = 9;                    //C_PerfectGoal_01_New.ogg
    public static byte MENT_COMBO_02 = 10;                  //C_ComboX2_MG.ogg
    public static byte MENT_COMBO_03 = 11;                  //C_ComboX3_MG.ogg
    public static byte MENT_COMBO_04 = 12;                  //C_ComboX4_MG.ogg
    public static byte MENT_COMBO_05 = 13;                  //C_ComboX5_MG.ogg
    public static byte MENT_GAMEON = 14;                        //C_GAME_ON_01.ogg
    public static byte MENT_TIMELEFT = 15;                      //C_TimeLeft.ogg

    /// <summary>
    /// Korean prompts. Each MESSAGE_KOR_nn asks the same question as MESSAGE_ENG_nn below, so the
    /// two sets pair up by their number suffix.
    /// </summary>
    public static string MESSAGE_KOR_01 = "게임을 종료하시겠습니까?";
    public static string MESSAGE_KOR_02 = "게임을 처음부터 다시 시작하시겠습니까?";
    public static string MESSAGE_KOR_03 = "타이틀 화면으로 돌아가시겠습니까?";
    public static string MESSAGE_KOR_04 = "게임을 중단하시겠습니까?";
    public static string MESSAGE_KOR_05 = "기록을 랭킹에 등록하시겠습니까?";
    public static string MESSAGE_KOR_06 = "서버와 연결 중...";
    public static string MESSAGE_KOR_07 = "서버 연결에 실패했습니다.";
    public static string MESSAGE_KOR_08 = "인터넷에 연결되어 있지 않습니다.";

    /// <summary>
    /// English prompts. Numbers 01 to 05 are confirmation questions, and 06 to 08 report server
    /// connection states.
    /// </summary>
    public static string MESSAGE_ENG_01 = "Are you sure you want to exit?";
    public static string MESSAGE_ENG_02 = "Do you want to restart?";
    public static string MESSAGE_ENG_03 = "Do you want to back to title?";
    public static string MESSAGE_ENG_04 = "Are you sure you want to quit?";
    public static string MESSAGE_ENG_05 = "Do you want to register your score?";
    public static string MESSAGE_ENG_06 = "Connect Server...";
    public static string MESSAGE_ENG_07 = "Server connection failed";
    public static string MESSAGE_ENG_08 = "You are not connected to the Internet";

    /// <summary>
    /// Nine target points form a 3 by 3 grid on the plane z = 49.5. x is -1.2, 0 or 1.2 for left,
    /// center and right, and y is 0, 1.1 or 2.1 for down, middle and up.
    /// </summary>
    public static Vector3 GOAL_LEFTUP = new Vector3(-1.2f, 2.1f, 49.5f);
    public static Vector3 GOAL_LEFT = new Vector3(-1.2f, 1.1f, 49.5f);
    public static Vector3 GOAL_LEFTDOWN = new Vector3(-1.2f, 0, 49.5f);

    public static Vector3 GOAL_CENTERUP = new Vector3(0, 2.1f, 49.5f);
    public static Vector3 GOAL_CENTER = new Vector3(0, 1.1f, 49.5f);
    public static Vector3 GOAL_CENTERDOWN = new Vector3(0, 0, 49.5f);

    public static Vector3 GOAL_RIGHTUP = new Vector3(1.2f, 2.1f, 49.5f);
    public static Vector3 GOAL_RIGHT = new Vector3(1.2f, 1.1f, 49.5f);
    public static Vector3 GOAL_RIGHTDOWN = new Vector3(1.2f, 0, 49.5f);

    /// <summary>
    /// Number of server slots. NetManager sizes its address and port arrays by it, and
    /// _ServerConnect draws its random start below it and tries at most this many times.
    /// </summary>
    public static byte MAX_SERVER_NUM = 3;
}

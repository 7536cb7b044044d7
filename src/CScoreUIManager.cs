/*
 * Draws the score, two two-digit counters and a two-digit level as rows of digit sprites, taking
 * the texture for digit d from m_texNumber[d]. Update watches the sum of
 * CGameManager.m_nTotalScore and m_nScore, and redraws the six score digits only when that sum
 * changes. LeftNumber, RightNumber and SetLevel are private and take their values from outside.
 */
using UnityEngine;

class CScoreUIManager : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// Value
	//-------------------------------------------------------------------------
    public Texture2D[] m_texNumber;
    public GameObject m_Level_10;
    public GameObject m_Level_1;
    public GameObject m_LeftNumber_10;
    public GameObject m_LeftNumber_1;
    public GameObject m_RightNumber_10;
    public GameObject m_RightNumber_1;
    public GameObject m_Score_100000;
    public GameObject m_Score_10000;
    public GameObject m_Score_1000;
    public GameObject m_Score_100;
    public GameObject m_Score_10;
    public GameObject m_Score_1;

    /// <summary>
    /// Last displayed total. It starts at 0, so a total of 0 is never drawn by Update.
    /// </summary>
    private int m_nScore;




	//=========================================================================
	// Default Function
	//=========================================================================
    private void Awake()
    {
        m_nScore = 0;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // 점수 표시
        if (CGameManager.m_nTotalScore + CGameManager.m_nScore != m_nScore)
        {
            m_nScore = CGameManager.m_nTotalScore + CGameManager.m_nScore;
            SetScore();
        }
    }




	//=========================================================================
	// Function used by Other Class
	//=========================================================================
    private void LeftNumber(int nNumber)
    {
        // Only the last two digits are shown. For example, 137 shows 3 and 7.
        int tens = nNumber % 100 / 10;
        int ones = nNumber % 10;
        m_LeftNumber_10.guiTexture.texture = m_texNumber[tens];
        m_LeftNumber_1.guiTexture.texture = m_texNumber[ones];
    }

    private void RightNumber(int nNumber)
    {
        int tens = nNumber % 100 / 10;
        int ones = nNumber % 10;
        m_RightNumber_10.guiTexture.texture = m_texNumber[tens];
        m_RightNumber_1.guiTexture.texture = m_texNumber[ones];
    }

    private void SetScore()
    {
        // Splits the score into six digits from the highest to the lowest. For example, 123456
        // gives 1, 2, 3, 4, 5, 6 and 4070 gives 0, 0, 4, 0, 7, 0.
        int thousands = m_nScore / 100000;
        int hundreds  = m_nScore % 100000 / 10000;
		int tens      = m_nScore % 10000 / 1000;
        int ones      = m_nScore % 1000 / 100;
        int decimals  = m_nScore % 100 / 10;
        int shares    = m_nScore % 10;

        m_Score_100000.guiTexture.texture = m_texNumber[thousands];
        m_Score_10000.guiTexture.texture = m_texNumber[hundreds];
		m_Score_1000.guiTexture.texture = m_texNumber[tens];
        m_Score_100.guiTexture.texture = m_texNumber[ones];
        m_Score_10.guiTexture.texture = m_texNumber[decimals];
        m_Score_1.guiTexture.texture = m_texNumber[shares];
    }

    private void SetLevel(byte bLevel)
    {
        // A byte level shows its last two digits. For example, level 105 shows 0 and 5.
        int tens      = bLevel % 100 / 10;
        int ones      = bLevel % 10;

        m_Level_10.guiTexture.texture = m_texNumber[tens];
        m_Level_1.guiTexture.texture = m_texNumber[ones];
    }
}

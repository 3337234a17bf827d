/*
 * Builds a scrolling credits list from the inspector-filled CompaniesList, scrolls it upward, and
 * returns to the previous screen once its end has passed. PopulateCredits lays out company
 * headings and role items from top to bottom under m_content, keeping the running y in m_currentY.
 * Update moves m_content by m_posY and compares that offset with the final m_currentY. m_ready
 * links the two methods: it makes PopulateCredits skip rebuilding and lets Update run the end
 * check. RemoveCredits clears the children and m_ready, so the next PopulateCredits builds the
 * list again.
 */
using UnityEngine;

public class CreditsController : CopatoonScreen
{
    public CreditsItem CreditItem;
    public CreditsCompanyName CompanyName;
    private Vector3 m_currentPosition;
    /// <summary>
    /// Next free y for layout. After PopulateCredits it holds the y just below the last item, and
    /// Update uses it as the length of the list.
    /// </summary>
    private float m_currentY;
    public float TextSpeed;
    public CompanyData[] CompaniesList;
    [SerializeField]
    GameObject m_content;
    float m_posY;
    bool m_ready = false;

    [System.Serializable]
    public class CompanyData
    {
        public string CompanyName;
        public RoleData[] Roles;
    }

    [System.Serializable]
    public class RoleData
    {
        public string Role;
        public string[] Names;
    }

    void Awake()
    {
    }

    public void RemoveCredits()
    {
        while (m_content.transform.childCount > 0)
        {
            // DestroyImmediate detaches the child at once, so childCount drops on each pass. A
            // deferred Destroy would leave the count unchanged within this loop.
            DestroyImmediate(m_content.transform.GetChild(0).gameObject);
        }
        m_ready = false;
    }

    public void PopulateCredits()
    {
        // The scroll offset resets on every call, so reopening the screen restarts from the top
        // even when the items are reused.
        m_posY = 0;
        m_content.transform.localPosition = new Vector3(0, -1600, 0);
        if(m_ready)
        {
            return; //Credits are already loaded
        }

        // Worked layout: the first heading sits at -290 and its roles start 120 lower, at -410. A
        // role with 3 names then takes 90 + 50*3 = 240, so the next role sits at -650. The next
        // company adds a 140 gap, which puts its heading at -790.
        m_currentY = -290;
        m_currentPosition = new Vector3(0, m_currentY, -20);
        foreach (CompanyData company in CompaniesList)
        {
            // This is a reference comparison: every company after the first gets the extra 140 gap
            // before its heading.
            if (company != CompaniesList[0])
            {
                m_currentY -= 140;
                m_currentPosition.y = m_currentY;
            }
            CreditsCompanyName companyName = Instantiate(CompanyName) as CreditsCompanyName;
            // Setting parent keeps the world position, so localPosition and localScale are
            // reassigned right after.
            companyName.transform.parent = m_content.transform;
            companyName.transform.localPosition = m_currentPosition;
            companyName.transform.localScale = Vector3.one;
            companyName.SetText(company.CompanyName);

            m_currentY -= 120;
            m_currentPosition.y = m_currentY;

            foreach(RoleData role in company.Roles)
            {
                CreditsItem creditItem = Instantiate(CreditItem) as CreditsItem;
                creditItem.transform.parent = m_content.transform;
                creditItem.transform.localPosition = m_currentPosition;
                creditItem.transform.localScale = Vector3.one;
                creditItem.SetText(role.Role, role.Names);
                m_currentY -= 90 + 50 * role.Names.Length;
                m_currentPosition.y = m_currentY;
            }
        }
        m_ready = true;
    }
    
    // Update is called once per frame
    void Update()
    {
        // Runs every frame whether or not m_ready is set, moving the content up by TextSpeed units
        // per second.
        m_posY += TextSpeed * Time.deltaTime;
        m_content.transform.localPosition = new Vector3(0, m_posY, 0);
        if (m_ready)
        {
            // Finishes once the offset exceeds the list length plus 300. For example, a final
            // m_currentY of -650 ends when m_posY passes 950. Clearing m_ready stops
            // ShowPreviousScreen from firing again on later frames.
            if (m_posY > -m_currentY + 300)
            {
                ShowPreviousScreen();
                m_ready = false;
            }
        }
    }
    void SkipClick()
    {
    }
    void SpeedUp()
    {
    }
    void SpeedDown()
    {
    }

    public override void HandleAndroidBackButton()
    {
        ShowPreviousScreen();
    }

}

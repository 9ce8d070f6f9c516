/*
 * Runs a scratch-card reward screen for a bus station: Start creates the station from the last
 * selected mission level, and a tap on a ticket (SetIdTicket) keeps that ticket, closes the others
 * and sets up the 3D prize under a render camera. Update then polls the chosen ticket's brush, and
 * once enough is scratched it claims the prize, plays the reveal animations and marks the station
 * complete. The station id is appended to a ';'-separated list in FilePlayerPrefs. When the screen
 * reopens for a listed station, the ticket is preselected. Closing calls the stored callback only
 * after a completed scratch.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using Firebase.Crashlytics;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIBusStation : global::UI.GUIBase
    {
        /// <summary>
        /// Parallel to m_brushTickets: index i in both arrays is the same ticket, and the clip
        /// names "Ticket1", "Ticket2"… are built from i + 1.
        /// </summary>
        [SerializeField]
        private Animation[] m_animationTickets;
        [SerializeField]
        private UIBrush[] m_brushTickets;
        [SerializeField]
        private Language.Components.StringTMSettings m_textDescription;
        [SerializeField]
        private Language.Components.StringTMSettings m_textTitle;

        private BusStation m_busStation;
        private bool m_busStationComplete;
        private Action m_callback;

        [SerializeField]
        private GameObject m_cameraRender;
        private GameObject m_instanceCamera;
        private Animation m_animationPivot;

        /// <summary>
        /// Fraction of the ticket that must be scratched off. With .35, a brush reporting 0.4
        /// completes the ticket and a brush reporting 0.3 does not.
        /// </summary>
        [SerializeField]
        private float m_pencentageScraping = .35f;
        /// <summary>
        /// -1 means no ticket is being scratched. It is also reset to -1 after completion, which
        /// stops Update from checking again.
        /// </summary>
        int m_indexSelected = -1;
        protected override void Start()
        {
            base.Start();
            // Must run before IsForceSelected, which reads busStationId from this instance. The
            // callback extra is read afterwards.
            m_busStation = BusStation.Insantiate(Configuration.lastSelectedMissionLevelId);
            m_textTitle.SetIdString(m_busStation.busStationName);
            if (IsForceSelected())
            {
                ForceSelectedTicket();
            }
            m_callback = GetObjectExtra<Action>("callback", null);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_busStation != null)
            {
                m_busStation.SaveData();
                Destroy(m_busStation.gameObject);
                Destroy(m_instanceCamera);
            }
        }

        private void Update()
        {
            if (m_indexSelected != -1)
            {
                // Copies the index into a local because m_indexSelected is set back to -1 below,
                // before the animation's completion callback runs.
                if (m_brushTickets[m_indexSelected].GetScrapingPercentage() > m_pencentageScraping)
                {
                    int indexSelected = m_indexSelected;
                    StartCoroutine(m_animationTickets[indexSelected].Play("TicketComplete", false, () =>
                    {
                        m_textDescription.SetIdString(m_busStation.prize.description);
                        m_textDescription.component.text =
                            m_textDescription.component.text.Replace("{0}", m_busStation.prize.quantity.ToString("n0"));
                        Destroy(m_brushTickets[indexSelected].gameObject);
                        StartCoroutine(this.GetComponent<Animation>().Play("ShowGiftBusStation", false, null));
                    }));
                    m_brushTickets[m_indexSelected].enabled = false;
                    GiveGift();
                    m_indexSelected = -1;
                    m_busStationComplete = true;
                }
            }
        }

        /// <summary>
        /// Claims the prize from the station, then starts the pivot rotation. The rotation runs
        /// only if InstantiateGift was told to rotate.
        /// </summary>
        public void GiveGift()
        {
            m_busStation.Claim();
            PlayAnimationRotationGift();
        }

        /// <summary>
        /// Clones the render camera prefab and parents the prize under its "Pivot" child, on the
        /// UI3D layer. It makes the prize's first child Rigidbody kinematic so physics cannot move
        /// it, and deactivates every child particle system.
        /// </summary>
        public void InstantiateGift(GameObject obj, Vector3 localPosition, Vector3 localRotation, Vector3 localScale,
            bool rotate)
        {
            m_instanceCamera = Instantiate(m_cameraRender);
            var pivot = m_instanceCamera.transform.Find("Pivot");
            var instanceObj = Instantiate(obj);
            instanceObj.transform.SetParent(pivot);
            instanceObj.transform.localPosition = localPosition;
            instanceObj.transform.localRotation = Quaternion.Euler(localRotation);
            instanceObj.transform.localScale = localScale;
            instanceObj.SetLayerRecursive(LayerMask.NameToLayer("UI3D"));

            Rigidbody rb = instanceObj.GetComponentInChildren<Rigidbody>();
            if (rb != null)
            {
                rb.isKinematic = true;
            }

            if (rotate)
            {
                m_animationPivot = pivot.GetComponent<Animation>();
            }

            var particles = instanceObj.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in particles)
            {
                ps.gameObject.SetActive(false);
            }
        }

        public void PlayAnimationRotationGift()
        {
            if (m_animationPivot != null)
            {
                m_animationPivot.Play("RotatePivot");
            }
        }

        public void ButtonCloseOnClick()
        {
            if (inputActive)
            {
                SoundManager.Instance.PlayButtonGeneric();
                GUIManager.instance.BackUI(() =>
                {
                    if (m_busStationComplete)
                    {
                        m_callback();
                    }
                }, false);
            }
        }

        /// <summary>
        /// Records the station as viewed on every call, so a later opening of this screen goes
        /// straight to ForceSelectedTicket. The selection itself happens only while no ticket is
        /// selected.
        /// </summary>
        public void SetIdTicket(int index)
        {
            SaveBusStation();
            m_textDescription.SetIdString("guibusstation_scrape_lbl");
            if (m_indexSelected == -1)
            {
                for (int i = 0; i < m_animationTickets.Length; i++)
                {
                    if (i == index)
                    {
                        InstantiateGift(m_busStation.prize.gObject, m_busStation.prize.positionLocal,
                            m_busStation.prize.rotationLocal, m_busStation.prize.scaleLocal, m_busStation.prize.rotate);
                        StartCoroutine(m_animationTickets[i].Play("Ticket" + (i + 1), false, null));
                    }
                    else
                    {
                        int indexCached = i;
                        StartCoroutine(m_animationTickets[i].Play("TicketClose", false,
                            () => { Destroy(m_animationTickets[indexCached].gameObject); }));
                    }
                }

                m_indexSelected = index;
                StartCoroutine(GetComponent<Animation>().Play("TicketSelected", false, null));
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
            ButtonCloseOnClick();
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
        }

        /// <summary>
        /// Expects three tickets. It starts each clip and jumps it to 0.95 seconds in, keeps ticket
        /// 0 as the one to scratch, and destroys tickets 1 and 2 when their clips finish.
        /// </summary>
        void ForceSelectedTicket()
        {
            m_textDescription.SetIdString("guibusstation_scrape_lbl");
            InstantiateGift(m_busStation.prize.gObject, m_busStation.prize.positionLocal,
                m_busStation.prize.rotationLocal, m_busStation.prize.scaleLocal, m_busStation.prize.rotate);
            StartCoroutine(m_animationTickets[0].Play("Ticket1", false, null));
            m_animationTickets[0]["Ticket1"].time = 0.95f;
            m_indexSelected = 0;

            StartCoroutine(m_animationTickets[1].Play("Ticket2", false,
                () => { Destroy(m_animationTickets[1].gameObject); }));
            m_animationTickets[1]["Ticket2"].time = 0.95f;

            StartCoroutine(m_animationTickets[2].Play("Ticket3", false,
                () => { Destroy(m_animationTickets[2].gameObject); }));
            m_animationTickets[2]["Ticket3"].time = 0.95f;
        }

        public bool IsForceSelected()
        {
            List<string> viewed = GetBusStationViewed();
            if (viewed.Contains(m_busStation.busStationId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Splitting the stored list turns "s1;s2" into ["s1", "s2"]. An empty store gives a single
        /// empty entry.
        /// </summary>
        List<string> GetBusStationViewed()
        {
            List<string> viewed =
                new List<string>(FilePlayerPrefs.GetString("GUIbusStation_TicketSelected", string.Empty).Split(';'));
            return viewed;
        }

        void SaveBusStation()
        {
            string viewed = FilePlayerPrefs.GetString("GUIbusStation_TicketSelected", string.Empty);
            string station = m_busStation.busStationId;
            // The first id is stored bare and later ids are joined with ';', so a list holding
            // "s1" becomes "s1;s2".
            FilePlayerPrefs.SetString("GUIbusStation_TicketSelected",
                viewed.Equals(string.Empty) ? station : viewed + ";" + station);
        }
    }
}

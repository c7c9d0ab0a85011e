/*
 * Drives a steering-wheel dashboard from the drivetrain on the same object. Each frame it shows
 * the lap time while racing, lights LEDs by RPM and prints the rounded RPM. The gear label is
 * rewritten only when the gear index changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IRDS.UI
{
    public class SteeringWheelUI : MonoBehaviour
    {
        public TextMesh gearText;
        public TextMesh rpmText;
        public TextMesh currentLap;
        public GameObject[] leds;
        IRDSDrivetrain thisDT;
        float currentRPM;
        /// <summary>
        /// Starts at -1 so the first Update writes the gear label, unless the drivetrain also
        /// reports -1.
        /// </summary>
        int lastGear = -1;
        void Start()
        {
            thisDT = GetComponent<IRDSDrivetrain>();
        }
        void Update()
        {
            if (IRDSStatistics.canRace)
            {
                currentLap.text = IRDSStatistics.CurrentCar.GetCurrentLapTimeString();
            }
            else
            {
                currentLap.text = "--.--.--";
            }

            currentRPM = Mathf.RoundToInt(thisDT.Rpm);
            for (int i = 0; i < leds.Length; i++)
            {
                leds[i].SetActive(false);
                // An LED lights when its index is below RPM/1000: at 3500 RPM, 3.5 lights indices
                // 0 to 3, which is four LEDs.
                if (i < (currentRPM / 1000f))
                {
                    leds[i].SetActive(true);
                }
            }
            rpmText.text = currentRPM.ToString();
            if (lastGear != thisDT.gear)
            {
                lastGear = thisDT.gear;
                switch (lastGear)
                {
                    case 0: gearText.text = "R"; break;
                    case 1: gearText.text = "N"; break;
                    // Index 0 is reverse and 1 is neutral, so forward gears show one less than
                    // their index: index 3 shows 2.
                    default: gearText.text = (lastGear - 1).ToString(); break;
                }
            }

        }
    }
}

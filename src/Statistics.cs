/*
 * Shows and upgrades one car's speed, acceleration and nitro in a menu, and manages its paint
 * color. Start loads a saved color and saved upgrade levels from PlayerPrefs keys built from
 * carNo, finds the class badge and nine slider bars by object name, and sets each bar as a
 * fraction of an absolute cap. The gap between a stat's current bar and its max bar is split into
 * as many steps as its price array has entries. Each improve call saves an incremented level,
 * moves the bar to a precomputed gain target and computes the next target. The color picker clones
 * one button per extra paint and destroys the clones on close.
 */
using UnityEngine;

public class Statistics : MonoBehaviour
{
    [Header("this car number")]
    public int carNo;
    [Header("Hide Color Chose?")]
    public bool hideCol;
    public float actualMaxSpeed;
    public float maxMaxSpeed;
    public float actualAcceleration;
    public float maxAcceleration;
    public float actualNitro;
    public float maxNitro;
    [Header("thisCarClass: 0-B 1-A 2-S 3-Y 4-Z")]
    public int carClass;
    public UISlider maxSpeedBar;
    public UISlider currentSpeed;
    public UISlider upgradeSpeed;
    public UISlider maxAcceBar;
    public UISlider currentAcce;
    public UISlider upgradeAcce;
    public UISlider maxNitroBar;
    public UISlider currentNitro;
    public UISlider upgradeNitro;
    [HideInInspector]
    public float gainAcc;
    public float absoluteMaxSpeed = 400;
    public float absoluteAcceleration = 5000;
    public float absoluteNitro = 5000;
    public float gainSpeed;
    public float gainNitro;
    [Header("upgradePrices")]
    public int[] upgradeSpeedPrices;
    public int[] upgradeAccePrices;
    public int[] upgradeNitroPrices;
    [Header("colors")]
    public Color[] paints;
    [HideInInspector]
    public GameObject colorButton;
    /// <summary>
    /// Width of one upgrade step in bar units, set in Start as the max-to-current gap divided by
    /// the price count.
    /// </summary>
    float speedValueDividendum;
    float acceValueDividendum;
    float nitroValueDividendum;
    public Material LiveryMat;
    public Material StripesMat;
    [HideInInspector]
    float Pos;
    GameObject[] delColorsButts;//color gameobjects to delete it at the end
    [HideInInspector]
    public UISprite carClassBadge;
    public UILabel carClassLabel;

    /// <summary>
    /// Key suffix; upgrade levels are saved under carNo followed by this.
    /// </summary>
    string up = "up";
    /// <summary>
    /// Upgrade levels for speed, acceleration and nitro in that order; a car with no saved key
    /// counts as level 1 for each.
    /// </summary>
    int[] levelsEach = new int[3];

    // Start is called before the first frame update
    void Start()
    {
        //if has color then
        string thisColPrefName = carNo.ToString() + "col";
        // The key is carNo followed by "col", the same key that onChangeColor writes.
        if (PlayerPrefs.HasKey(thisColPrefName))
        {
            float[] thisColor = PlayerPrefsX.GetFloatArray(thisColPrefName);//red, green, blue, alpha
            LiveryMat.color = new Color(thisColor[0], thisColor[1], thisColor[2], thisColor[3]);
        }
        // Requires scene objects with these exact names; Find returns null when no object matches.
        carClassBadge = GameObject.Find("CarClassBadge").GetComponent<UISprite>();
        carClassLabel = GameObject.Find("CarClassLabel").GetComponent<UILabel>();
        ArrangeCarClassUI();

        // Only cars 11 and 12 tie their stripe color to the livery.
        if (carNo == 11 || carNo == 12)
        {
            AdjustStripesCol();
        }
        // One slot per paint except index 0, which the existing button shows; this needs at least
        // one paint.
        delColorsButts = new GameObject[paints.Length - 1];
        colorButton = GameObject.FindWithTag("colorButton");
        Pos = 0f;
        maxSpeedBar = GameObject.Find("MaxTopSpeedBackground").GetComponent<UISlider>();
        currentSpeed = GameObject.Find("TopSpeedBackground").GetComponent<UISlider>();
        upgradeSpeed = GameObject.Find("UpgradeTopSpeedBackground").GetComponent<UISlider>();
        maxAcceBar = GameObject.Find("MaxAccelerationBackground").GetComponent<UISlider>();
        currentAcce = GameObject.Find("AccelerationBackground").GetComponent<UISlider>();
        upgradeAcce = GameObject.Find("UpgradeAccelerationBackground").GetComponent<UISlider>();
        maxNitroBar = GameObject.Find("MaxNitroBackground").GetComponent<UISlider>();
        currentNitro = GameObject.Find("NitroBackground").GetComponent<UISlider>();
        upgradeNitro = GameObject.Find("UpgradeNitroBackground").GetComponent<UISlider>();
        // The bars must be filled first, because the step sizes below read their values.
        updateBarsValues();
        // Example: a max bar of 0.8, a current bar of 0.5 and four prices give a step of 0.075, so
        // the first gain target is 0.575.
        speedValueDividendum = (maxSpeedBar.value - currentSpeed.value) / upgradeSpeedPrices.Length;
        acceValueDividendum = (maxAcceBar.value - currentAcce.value) / upgradeAccePrices.Length;
        nitroValueDividendum = (maxNitroBar.value - currentNitro.value) / upgradeNitroPrices.Length;
        gainSpeed = (maxSpeedBar.value - currentSpeed.value) / upgradeSpeedPrices.Length + currentSpeed.value;
        gainAcc = (maxAcceBar.value - currentAcce.value) / upgradeAccePrices.Length + currentAcce.value;
        gainNitro = (maxNitroBar.value - currentNitro.value) / upgradeNitroPrices.Length + currentNitro.value;

        string thisCarUpPrefName = carNo.ToString() + up;
        ///if has upgrades then
        if (PlayerPrefs.HasKey(thisCarUpPrefName))
        {
            levelsEach = PlayerPrefsX.GetIntArray(thisCarUpPrefName);
            // Level 1 means no upgrades, so level n advances the bar n-1 steps: level 3 with a
            // step of 0.075 adds 0.15.
            currentSpeed.value += speedValueDividendum * (levelsEach[0] - 1);
            currentAcce.value += acceValueDividendum * (levelsEach[1] - 1);
            currentNitro.value += nitroValueDividendum * (levelsEach[2] - 1);
            // Gain targets are recomputed from the advanced bars, replacing the ones set above.
            upgradeGainValues();
        }
    }//start

    /// <summary>
    /// Maps carClass 0 to 4 to a letter and a badge color; any other value leaves both unchanged.
    /// </summary>
    void ArrangeCarClassUI()
    {
        Debug.Log("Arranging...");
        if (carClass == 0) { carClassLabel.text = "B"; carClassBadge.color = new Color(0, 1, 1); }
        if (carClass == 1) { carClassLabel.text = "A"; carClassBadge.color = new Color(0, 1, 0); }
        if (carClass == 2) { carClassLabel.text = "S"; carClassBadge.color = new Color(1, 1, 0); }
        if (carClass == 3) { carClassLabel.text = "Y"; carClassBadge.color = new Color(178f / 255f, 0, 196f / 255f); }
        if (carClass == 4) { carClassLabel.text = "Z"; carClassBadge.color = new Color(1, 0, 0); }
    }
    void Update()
    {
    }//update



    void updateBarsValues()
    {

        // Bar values are fractions of the absolute caps: a top speed of 300 over a cap of 400
        // gives 0.75.
        maxSpeedBar.value = maxMaxSpeed / absoluteMaxSpeed;
        currentSpeed.value = actualMaxSpeed / absoluteMaxSpeed;
        // The upgrade preview bar starts out equal to the current bar.
        upgradeSpeed.value = actualMaxSpeed / absoluteMaxSpeed;
        maxAcceBar.value = maxAcceleration / absoluteAcceleration;
        // Every bar divides by the absolute maximum, so the current bar and the max bar share one
        // scale.
        currentAcce.value = actualAcceleration / absoluteAcceleration;
        upgradeAcce.value = actualAcceleration / absoluteAcceleration;
        maxNitroBar.value = maxNitro / absoluteNitro;
        currentNitro.value = actualNitro / absoluteNitro;
        upgradeNitro.value = actualNitro / absoluteNitro;
    }

    /// <summary>
    /// Sets each gain target one step above its current bar; it is called after Start restores
    /// levels and after every improve call.
    /// </summary>
    void upgradeGainValues()
    {
        //get all saved
        //apply them to now value
        string thisCarUpPrefName = carNo.ToString() + up;
        int[] thisAllUpgdVals = new int[] { 1, 1, 1 };
        if (PlayerPrefs.HasKey(thisCarUpPrefName))
        {
            thisAllUpgdVals = PlayerPrefsX.GetIntArray(thisCarUpPrefName);
        }
        // The next gain target is one step above the current bar, which already includes the
        // earlier upgrades.
        gainSpeed = speedValueDividendum + currentSpeed.value;
        gainAcc = acceValueDividendum + currentAcce.value;
        gainNitro = nitroValueDividendum + currentNitro.value;
    }

    public void improveSpeed()
    {
        int whichField = 0;
        improveValues(whichField);
        // Adding the difference sets the bar to exactly gainSpeed.
        currentSpeed.value += (gainSpeed - currentSpeed.value);
        upgradeGainValues();
    }

    public void improveAcceleration()
    {
        int whichField = 1;
        improveValues(whichField);
        currentAcce.value += gainAcc - currentAcce.value;
        upgradeGainValues();
    }

    public void improveNitro()
    {
        int whichField = 2;
        improveValues(whichField);
        currentNitro.value += gainNitro - currentNitro.value;
        upgradeGainValues();
    }

    /// <summary>
    /// Reads the three saved levels, defaulting each to 1, increments the chosen one (0 speed, 1
    /// acceleration, 2 nitro) and writes the array back so Start can restore it later.
    /// </summary>
    private void improveValues(int whichField)
    {
        string thisCarUpPrefName = carNo.ToString() + up;
        int[] thisAllUpgdVals = new int[3];
        if (PlayerPrefs.HasKey(thisCarUpPrefName))
        {
            thisAllUpgdVals = PlayerPrefsX.GetIntArray(thisCarUpPrefName);
        }
        else
        {
            thisAllUpgdVals[0] = 1;
            thisAllUpgdVals[1] = 1;
            thisAllUpgdVals[2] = 1;
        }

        thisAllUpgdVals[whichField] ++;
        PlayerPrefsX.SetIntArray(thisCarUpPrefName, thisAllUpgdVals);
    }

    public void onOpenColorButtons()
    {
        // The original button shows paints[0]; clones cover index 1 onward.
        colorButton.GetComponentInChildren<UISprite>().color = paints[0];
        Pos = 0f;
        for (int i = 1; i < paints.Length; i++)//since i =  0 will be the same color as ours
        {
            // Pos restarts at 0 each time the picker opens, so the buttons take the same places.
            Pos += 120f;
            // Each clone shares the original's parent and rotation and sits 120 units further
            // right per index: paint 3 sits 360 units right of the original.
            GameObject thisCol = Instantiate(colorButton, new Vector3(colorButton.transform.localPosition.x, colorButton.transform.localPosition.y, colorButton.transform.localPosition.z),
                colorButton.transform.rotation, colorButton.transform.parent);
            thisCol.transform.localPosition = new Vector3(colorButton.transform.localPosition.x + Pos, colorButton.transform.localPosition.y, colorButton.transform.localPosition.z);
            thisCol.GetComponentInChildren<UISprite>().color = paints[i];
            // Kept so onCloseColor can destroy it; the slot is i-1 because paint 0 has no clone.
            delColorsButts[i - 1] = thisCol;
        }
    }

    /// <summary>
    /// whichColor indexes paints and must be in range; the color goes on the livery material and is
    /// saved under the key Start reads.
    /// </summary>
    public void onChangeColor(int whichColor)
    {
        LiveryMat.color = paints[whichColor];
        string thisColPrefName = carNo.ToString() + "col";
        float[] col = new float[] { paints[whichColor].r, paints[whichColor].g, paints[whichColor].b, paints[whichColor].a };
        PlayerPrefsX.SetFloatArray(thisColPrefName, col);
        for (int i = 0; i < col.Length; i++)
        {
            if (carNo == 11 || carNo == 12)
            {
                AdjustStripesCol();
            }
        }
    }

    /// <summary>
    /// For cars 11 and 12, it picks a stripe color by matching the livery's red channel to the
    /// listed values within 0.01. When nothing matches, the stripes keep their current color, and a
    /// later match overwrites an earlier one.
    /// </summary>
    private void AdjustStripesCol()
    {

        if (carNo == 11)
        {
            if (Mathf.Abs(0.8117647f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.4588235f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.3882353f - LiveryMat.color.r) < 0.01f)
            {
                StripesMat.color = new Color(0.1764706f, 0.1764706f, 0.1764706f, 1.0f);
            }
            if (Mathf.Abs(0.8823529f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.04705882f - LiveryMat.color.r) < 0.01f)
            {
                StripesMat.color = new Color(0.12941177f, 0.1882353f, 0.47843137f, 1.0f);
            }
            if (Mathf.Abs(0.1294118f - LiveryMat.color.r) < 0.01f)
            {
                StripesMat.color = new Color(0.8823529f, 0.87058824f, 0.87058824f, 1.0f);
            }
        }
        if (carNo == 12)
        {
            if (Mathf.Abs(0.6313726f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.8666667f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.3254902f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.01568628f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.8431373f - LiveryMat.color.r) < 0.01f)
            {
                StripesMat.color = new Color(0.05882353f, 0.047058826f, 0.05490196f, 1.0f);
            }
            if (Mathf.Abs(0.09019608f - LiveryMat.color.r) < 0.01f || Mathf.Abs(0.05882353f - LiveryMat.color.r) < 0.01f)
            {
                StripesMat.color = new Color(0.8666667f, 0.8666667f, 0.8666667f, 1.0f);
            }
        }
    }

    public void onCloseColor()
    {
        Debug.Log("here");
        // Destroys each clone made by the last onOpenColorButtons call and, for car 11, reapplies
        // the stripe color.
        for (int i = 0; i < delColorsButts.Length; i++)//delete created color gameobjects
        {
            Destroy(delColorsButts[i]);
            if (carNo == 11)
            {
                AdjustStripesCol();
            }
        }
    }
}

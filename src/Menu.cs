/*
 * Runs the garage scene around one display car spawned in Awake, holding it still while the player
 * browses the race, tuning, engine, setup, wheel and paint panels. Each panel has a boolean mode
 * flag. The Go* methods and GoBack only flip these flags, and FixedUpdate copies them onto the
 * panel objects every physics step. Purchases, selections, gear ratios and colors are stored in
 * PlayerPrefs under keys that begin with the spawned car's name, and cash is stored under "Cash".
 * Browsing methods preview a change on the Car; the install and save methods charge cash and store
 * it; GoBack puts back the stored rims and colors.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Menu : MonoBehaviour
{
	public string	PinterestLink;
    public string   YoutubeLink;
    public string   FacebookLink;
    public string   TwitterLink;
    public string   InstagramLink;
    public string   GooglePlayLink;
    public GameObject   CarPrefab;
	public GameObject	car;
    public GameObject   Loading;
    public GameObject   MainMenu;
    /// <summary>
    /// Several mode flags can be true at once. FixedUpdate shows every panel whose flag is set, so
    /// each navigation method clears the flag of the panel it leaves.
    /// </summary>
    public bool MainMenuMode;
    public GameObject   TuningMenu;
    public bool TuningMode;
    public GameObject   EngineMenu;
    public bool EngineMode;
    public GameObject EnginePartMenu;
    public bool EnginePartMode;
    /// <summary>
    /// The part name is appended to car.name to form the key for the selected stage, and the stage
    /// number is appended again to form the key for each bought stage.
    /// </summary>
    public string EnginePartName;
    public Text engine_price;
    public Text upgrade_text;
    /// <summary>
    /// part_price is part_default_price times stage, so stage 0 costs 0 and Turbo stage 3 costs
    /// 1050 * 3 = 3150.
    /// </summary>
    public int part_price;
    public int part_default_price;
    public int upgrade_power;
    public int stage;
    public GameObject SetupMenu;
    public bool SetupMode;
    public Slider   gear1;
    public Slider   gear2;
    public Slider   gear3;
    public Slider   gear4;
    public Slider   gear5;
    public Slider   gear6;
    public Slider   gear7;
    public GameObject WheelsMenu;
    public bool WheelsMode;
    public GameObject wheels_price;
    /// <summary>
    /// Index of the rim set being previewed. NextWheel and PrevWheel keep it within 0 to 6.
    /// </summary>
    private int wheel;
    public GameObject RaceMenu;
    public bool RaceMode;
    public Text prize_text;
    public Slider prize_slider;
    public GameObject PaintMenu;
    public bool PaintMode;
    public GameObject LikeGameMenu;
    public bool LikeGameMode;
	/// <summary>
	/// h is a hue in degrees from 0 to 360. s and v are used as fractions from 0 to 1 by
	/// PreviewColor.
	/// </summary>
	public float	h;
	public float	s;
	public float	v;
	/// <summary>
	/// Either "Body" or "Rims". It decides which part PreviewColor recolours and which stored color
	/// SaveColor overwrites.
	/// </summary>
	public string	paint_part;
    public GameObject WatchVideo;
    public Text Bank;
    public Text CarPower;

	private void Awake()
	{
        SpawnCar();
	}

    private void Start()
    {
        // The NewGame flag is 0 until it is first set, so the prize starts at 100 only on the
        // first launch.
        if(PlayerPrefs.GetInt("NewGame") != 1){
            PlayerPrefs.SetInt("Prize",100);
            PlayerPrefs.SetInt("NewGame",1);
        }
        Bank.text = PlayerPrefs.GetInt("Cash").ToString() + "$";
        // The car's own Start may not have run yet, so its THP is set here before the label reads it.
        car.GetComponent<Car>().SetPower();
        CarPower.text = (car.GetComponent<Car>().SHP + car.GetComponent<Car>().THP).ToString("F0") + " HP";

        // The int overload of Random.Range excludes its upper bound, so this gives 0, 1 or 2, and
        // the video offer shows about one time in three.
        if(Random.Range(0,3) == 1){
            WatchVideo.SetActive(true);
        }

        // Time.time counts seconds since the app started. The rating prompt therefore appears only
        // when the menu loads after the first minute, and only until RateGame or CloseLikeMenu
        // sets the flag.
        if(Time.time > 60 && PlayerPrefs.GetInt("RateGame") != 1)
        {
            MainMenuMode = false;
            LikeGameMode = true;
        }
    }
    public void SpawnCar()
    {
        // Instantiate names the copy after the prefab with a "(Clone)" suffix. That name is the
        // prefix of every per-car PlayerPrefs key, and Race instantiates the same prefab, so both
        // scenes build matching keys.
        car = Instantiate(CarPrefab, transform.position, transform.rotation) as GameObject;
        car.GetComponent<Car>().WaitMode = true;	
        car.GetComponent<Car>().Driveble = false;
        car.GetComponent<Car>().RevEngineSound.pitch = 0;
    }

    private void FixedUpdate()
    {
        // Setting this every physics step keeps the display car braked while its parts change.
        car.GetComponent<Car>().BrakeValue = 1;
        // The panels are refreshed here rather than in each navigation method, so a flag change
        // takes effect on the next physics step.
        MainMenu.SetActive(MainMenuMode);
        TuningMenu.SetActive(TuningMode);
        RaceMenu.SetActive(RaceMode);
        PaintMenu.SetActive(PaintMode);
        LikeGameMenu.SetActive(LikeGameMode);
        EngineMenu.SetActive(EngineMode);
        SetupMenu.SetActive(SetupMode);
        WheelsMenu.SetActive(WheelsMode);
        EnginePartMenu.SetActive(EnginePartMode);
    }

    public void ExitGame(){
        Loading.SetActive(true);
        Application.Quit();
    }

    public void GoTestDrive()
    {
        Loading.SetActive(true);
        Application.LoadLevelAsync("test_track");
    }

    public void GoRaceMenu()
    {
        RaceMode = true;
        prize_text.text = PlayerPrefs.GetInt("Prize").ToString()+"$";
        // The slider works in steps of 100, with step 0 meaning 100: a prize of 300 puts the
        // slider at 300/100 - 1 = 2.
        prize_slider.value = (PlayerPrefs.GetInt("Prize")/100)-1;
        MainMenuMode = false;
    }

    public void SetPrize(float value)
    {
        // This is the inverse of the mapping in GoRaceMenu: a slider value of 2 stores (1 + 2) *
        // 100 = 300. The cast truncates any fractional value.
        PlayerPrefs.SetInt("Prize",(1+(int)value)*100);
        prize_text.text = PlayerPrefs.GetInt("Prize").ToString()+"$";
    }

    public void StartRace(){
        Loading.SetActive(true);
        Application.LoadLevelAsync("race");
    }

    public void GoTuningMenu()
    {
        TuningMode = true;
        MainMenuMode = false;
    }

    public void GoEngineMenu()
    {
        EngineMode = true;
        TuningMode = false;
    }

    public void GoEnginePart(string name)
    {
        EngineMode = false;
        EnginePartMode = true;
        EnginePartName = name;
        // A name that matches none of these branches keeps the price and power of the last part
        // opened.
        if(name == "Pistons"){
            part_default_price = 300;
            upgrade_power = 5;
        }
        if(name == "Exhaust"){
            part_default_price = 220;
            upgrade_power = 4;
        }
        if(name == "Turbo"){
            part_default_price = 1050;
            upgrade_power = 90;
        }
        if(name == "Intake"){
            part_default_price = 260;
            upgrade_power = 3;
        }
        if(name == "ECU"){
            part_default_price = 340;
            upgrade_power = 6;
        }
        // The stored stage reads as 0 until a stage is installed, so a new part opens at stage 0.
        stage = PlayerPrefs.GetInt(car.name+EnginePartName);
        part_price = part_default_price * stage;

        // The price label is shown only for a stage that has not yet been bought. A bought stage
        // can be selected again for free.
        if(PlayerPrefs.GetInt(car.name + EnginePartName + stage.ToString()) != 1)
        {
            engine_price.text = part_price.ToString()+"$";
            engine_price.gameObject.SetActive(true);
        }
        else{
            engine_price.gameObject.SetActive(false);
        }
        // The label shows the total gain for the stage, for example Exhaust stage 3 gives "+ 12
        // HP".
        upgrade_text.text = "+ " + upgrade_power * stage + " HP";
    }

    public void NextStage()
    {
        // Stages run from 0 to 5, and the stored selection changes only when InstallStage runs.
        if(stage < 5){
            stage++;
            part_price = part_default_price * stage;
            if(PlayerPrefs.GetInt(car.name + EnginePartName + stage.ToString()) != 1)
            {
                engine_price.text = part_price.ToString()+"$";
                engine_price.gameObject.SetActive(true);
            }
            else{
                engine_price.gameObject.SetActive(false);
            }
            upgrade_text.text = "+ " + upgrade_power * stage + " HP";
            // SetPower is called while browsing so the Car can reflect the change; GoBack reads
            // SHP and THP afterwards to refresh the power label.
            car.GetComponent<Car>().SetPower();
        }
    }

    public void PrevStage()
    {
        if(stage > 0){
            stage--;
            part_price = part_default_price * stage;
            if(PlayerPrefs.GetInt(car.name + EnginePartName + stage.ToString()) != 1)
            {
                engine_price.text = part_price.ToString()+"$";
                engine_price.gameObject.SetActive(true);
            }
            else{
                engine_price.gameObject.SetActive(false);
            }
            upgrade_text.text = "+ " + upgrade_power * stage + " HP";
                car.GetComponent<Car>().SetPower();
        }
    }

    public void InstallStage()
    {
        // This buys an unowned stage and selects an owned one. If cash is short, nothing changes
        // and the panel stays open.
        if (PlayerPrefs.GetInt(car.name + EnginePartName + stage.ToString()) != 1)
        {
            if (PlayerPrefs.GetInt("Cash") >= part_price)
            {
                PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - part_price);
                PlayerPrefs.SetInt(car.name + EnginePartName + stage.ToString(), 1);
                // Marking the stage as bought comes before it is selected, so returning to this
                // stage later takes the free branch below.
                PlayerPrefs.SetInt(car.name + EnginePartName, stage);
                car.GetComponent<Car>().SetPower();
                GoBack();
            }
        }
        else
        {
            PlayerPrefs.SetInt(car.name + EnginePartName, stage);
            car.GetComponent<Car>().SetPower();
            GoBack();
        }
    }

    public void GoSetupMenu()
    {
        SetupMode = true;
        TuningMode = false;
        // The label is a child of the slider handle found by path. It is written before the slider
        // is moved, so it matches the stored ratio even if no value-change handler fires.
        gear1.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear1").ToString("F2");   
        gear1.value = PlayerPrefs.GetFloat(car.name+"Gear1");
        gear2.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear2").ToString("F2");
        gear2.value = PlayerPrefs.GetFloat(car.name+"Gear2");
        gear3.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear3").ToString("F2");
        gear3.value = PlayerPrefs.GetFloat(car.name+"Gear3");
        gear4.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear4").ToString("F2");
        gear4.value = PlayerPrefs.GetFloat(car.name+"Gear4");
        gear5.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear5").ToString("F2");
        gear5.value = PlayerPrefs.GetFloat(car.name+"Gear5");
        gear6.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear6").ToString("F2");
        gear6.value = PlayerPrefs.GetFloat(car.name+"Gear6");
        gear7.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear7").ToString("F2");
        gear7.value = PlayerPrefs.GetFloat(car.name+"Gear7");
    }

    public void Set1Gear(float value)
    {
        // Each SetNGear stores its ratio at once, so gear ratios need no confirm step and leaving
        // the panel keeps them.
        PlayerPrefs.SetFloat(car.name+"Gear1",value);
        gear1.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
    }
    public void Set2Gear(float value)
    {
        PlayerPrefs.SetFloat(car.name+"Gear2",value);
        gear2.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
    }
    public void Set3Gear(float value)
    {
        PlayerPrefs.SetFloat(car.name+"Gear3",value);
        gear3.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
    }
    public void Set4Gear(float value)
    {
        PlayerPrefs.SetFloat(car.name+"Gear4",value);
        gear4.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
    }
    public void Set5Gear(float value)
    {
        PlayerPrefs.SetFloat(car.name+"Gear5",value);
        gear5.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
    }
    public void Set6Gear(float value)
    {
        PlayerPrefs.SetFloat(car.name+"Gear6",value);
        gear6.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
    }
    public void Set7Gear(float value)
    {
        PlayerPrefs.SetFloat(car.name+"Gear7",value);
        gear7.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
    }

    public void GoWheelsMenu()
    {
        WheelsMode = true;
        TuningMode = false;
        // Rims holds the rim set now fitted, and "Wheel" plus an index marks each set already
        // bought.
        wheel = PlayerPrefs.GetInt(car.name+"Rims");
        if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel.ToString()) != 1)
        {
            wheels_price.SetActive(true);
        }
        else{
            wheels_price.SetActive(false);
        }
    }

    public void NextWheel()
    {
        // Each step previews the rims on the car. GoBack puts back the fitted set if nothing was
        // installed.
        if(wheel < 6){
            wheel++;
            if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel.ToString()) != 1)
            {
                wheels_price.SetActive(true);
            }
            else{
                wheels_price.SetActive(false);
            }
            car.GetComponent<Car>().SetRims(wheel);
        }
    }

    public void PrevWheel()
    {
        if(wheel > 0){
            wheel--;
            if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel.ToString()) != 1)
            {
                wheels_price.SetActive(true);
            }
            else{
                wheels_price.SetActive(false);
            }
            car.GetComponent<Car>().SetRims(wheel);
        }
    }

    public void InstallWheel()
    {
        if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel.ToString()) != 1)
        {
            // Every rim set costs a flat 1200. When cash is short, nothing happens and the preview
            // stays.
            if(PlayerPrefs.GetInt("Cash") >= 1200)
            {
                PlayerPrefs.SetInt(car.name+"Wheel"+wheel.ToString(),1);
                PlayerPrefs.SetInt(car.name+"Rims", wheel);
                PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")-1200);
                GoBack();
            }
        }
        else{
            PlayerPrefs.SetInt(car.name+"Rims", wheel);
            GoBack();
        }
    }

    public void GoPaintMenu()
    {
        PaintMode = true;
        MainMenuMode = false;
        // The panel always opens on the body, with both parts reset to their stored colors.
        SetPaintPart("Body");
    }

    public void SetPaintPart(string str)
    {
        // Stored colors read as 0 when they were never saved, so an unpainted car shows black
        // here.
        car.GetComponent<Car>().SetBodyColor(new Color(PlayerPrefs.GetFloat(car.name+"BodyColorR"), PlayerPrefs.GetFloat(car.name+"BodyColorG"), PlayerPrefs.GetFloat(car.name+"BodyColorB")));
        car.GetComponent<Car>().SetRimsColor(new Color(PlayerPrefs.GetFloat(car.name+"RimsColorR"), PlayerPrefs.GetFloat(car.name+"RimsColorG"), PlayerPrefs.GetFloat(car.name+"RimsColorB")));
        paint_part = str;
    }

    public void SetHUE(float value)
    {
        h = value;
        PreviewColor();
    }

    public void SetS(float value)
    {
        s = value;
        PreviewColor();
    }

    public void SetV(float value)
    {
        v = value;
        PreviewColor();
    }

    public void SaveColor()
    {
        // Each save costs 200. When cash is short, the preview stays on the car until GoBack
        // restores the stored color.
        if(paint_part == "Body" && PlayerPrefs.GetInt("Cash") >= 200)
        {
            PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - 200);
            PlayerPrefs.SetFloat(car.name+"BodyColorR", car.GetComponent<Car>().BodyColor.r);
            PlayerPrefs.SetFloat(car.name+"BodyColorG", car.GetComponent<Car>().BodyColor.g);
            PlayerPrefs.SetFloat(car.name+"BodyColorB", car.GetComponent<Car>().BodyColor.b);
            Bank.text = PlayerPrefs.GetInt("Cash").ToString() + "$";
            GoBack();
        }
        if(paint_part == "Rims" && PlayerPrefs.GetInt("Cash") >= 200)
        {
            PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - 200);
            PlayerPrefs.SetFloat(car.name+"RimsColorR", car.GetComponent<Car>().RimsColor.r);
            PlayerPrefs.SetFloat(car.name+"RimsColorG", car.GetComponent<Car>().RimsColor.g);
            PlayerPrefs.SetFloat(car.name+"RimsColorB", car.GetComponent<Car>().RimsColor.b);
            Bank.text = PlayerPrefs.GetInt("Cash").ToString() + "$";
            GoBack();
        }
    }

    public void PreviewColor()
    {
        Color c = new Color();
        // This maps the hue onto the six 60-degree sides of the color wheel. For example, h = 90
        // falls in the second range and gives (0.5, 1, 0). A hue outside 0 to 360 leaves c as new
        // Color(), which is transparent black.
        if(h >= 0 && h <= 60){
            c = new Color(1f,h/60,0f);
        }
        if(h > 60 && h <= 120){
            c = new Color(1f-((h-60)/60),1f,0f);
        }
        if(h > 120 && h <= 180){
            c = new Color(0f,1f,(h-120)/60);
        }
        if(h > 180 && h <= 240){
            c = new Color(0f,1f - ((h-180)/60),1f);
        }
        if(h > 240 && h <= 300){
            c = new Color((h-240)/60,0f,1f);
        }
        if(h > 300 && h <= 360){
            c = new Color(1f,0f,1f-((h-300)/60));
        }
        // Scaling by v darkens the hue first. With h = 90 and v = 0.8 it becomes (0.4, 0.8, 0).
        c.r *= v;
        c.g *= v;
        c.b *= v;
        // Each channel is then pulled toward the grey level v by (1 - s). Continuing the example
        // with s = 0.5 gives (0.6, 0.8, 0.4). With s = 0 every channel becomes v, which is a plain
        // grey.
        c.r = c.r + (v - c.r)*(1-s);
        c.g = c.g + (v - c.g)*(1-s);
        c.b = c.b + (v - c.b)*(1-s);
        // The part not being edited is reset to its stored color, so only one part shows an
        // unsaved color at a time.
        if(paint_part == "Body"){
            car.GetComponent<Car>().SetBodyColor(c);
        }
        else{
            car.GetComponent<Car>().SetBodyColor(new Color(PlayerPrefs.GetFloat(car.name+"BodyColorR"), PlayerPrefs.GetFloat(car.name+"BodyColorG"), PlayerPrefs.GetFloat(car.name+"BodyColorB"))); 
        }
        if(paint_part == "Rims"){
            car.GetComponent<Car>().SetRimsColor(c);
        }
        else{
            car.GetComponent<Car>().SetRimsColor(new Color(PlayerPrefs.GetFloat(car.name+"RimsColorR"), PlayerPrefs.GetFloat(car.name+"RimsColorG"), PlayerPrefs.GetFloat(car.name+"RimsColorB"))); 
        }
    }

    public void GoBack()
    {
        // The checks run in this order so each call steps back one level. Leaving EnginePartMode
        // sets EngineMode after the EngineMode check, and leaving Engine, Setup or Wheels sets
        // TuningMode after the TuningMode check, so neither goes further back in the same call.
        if(RaceMode || TuningMode)
        {
            MainMenuMode = true;
            RaceMode = false;
            TuningMode = false;
        }
        if(PaintMode)
        {
            car.GetComponent<Car>().SetBodyColor(new Color(PlayerPrefs.GetFloat(car.name+"BodyColorR"), PlayerPrefs.GetFloat(car.name+"BodyColorG"), PlayerPrefs.GetFloat(car.name+"BodyColorB")));
            car.GetComponent<Car>().SetRimsColor(new Color(PlayerPrefs.GetFloat(car.name+"RimsColorR"), PlayerPrefs.GetFloat(car.name+"RimsColorG"), PlayerPrefs.GetFloat(car.name+"RimsColorB")));
            MainMenuMode = true;
            PaintMode = false;
        }
        if(EngineMode)
        {
            TuningMode = true;
            EngineMode = false;
        }
        if(SetupMode)
        {
            TuningMode = true;
            SetupMode = false;
        }
        if(WheelsMode)
        {
            TuningMode = true;
            WheelsMode = false;
            car.GetComponent<Car>().SetRims(PlayerPrefs.GetInt(car.name+"Rims"));
        }
        if(EnginePartMode)
        {
            EngineMode = true;
            EnginePartMode = false;
        }
        // Both labels are refreshed after every back step, because installs and color saves all
        // leave through here.
        Bank.text = PlayerPrefs.GetInt("Cash").ToString() + "$";
        CarPower.text = (car.GetComponent<Car>().SHP + car.GetComponent<Car>().THP).ToString("F0") + " HP";
    }

    public void GoYoutube()
    {
        Application.OpenURL(YoutubeLink);
    }

    public void GoTwitter()
    {
        Application.OpenURL(TwitterLink);
    }

    public void GoPinterest()
    {
        Application.OpenURL(PinterestLink);
    }

    public void GoInstagram()
    {
        Application.OpenURL(InstagramLink);
    }

    public void RateGame()
    {
        Application.OpenURL(GooglePlayLink);
        LikeGameMode = false;
        MainMenuMode = true;
        // Both the rate and close buttons set this flag, so the prompt is not offered again.
        PlayerPrefs.SetInt("RateGame",1);
    }

    public void CloseLikeMenu()
    {
        LikeGameMode = false;
        MainMenuMode = true;
        PlayerPrefs.SetInt("RateGame",1);
    }
}

/// <summary>
/// Mobile scene's menu, on the object named "Menu": Actual is the page shown.
/// </summary>
public class mMenu : Menu {

  public int Actual {
    get { return NMenu; }
  }

  public void OpenNewContenu (int n) {
    Chang(n);
  }
}

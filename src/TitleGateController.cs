/// <summary>
/// The gate between the logo, the title and quitting: StartState and shut as GateController.
/// </summary>
public class TitleGateController : GateController {
}

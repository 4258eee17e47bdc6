/// <summary>
/// Darkens the scene behind the KO-recovery offer: HUDRecovery enables it on the fight camera and
/// disables it when the offer closes (one BlackEffect layer while enabled).
/// </summary>
public class HUDBlack : EnableCameraEffect {
}

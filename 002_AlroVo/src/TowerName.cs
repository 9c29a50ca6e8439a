/// <summary>
/// Tower names with NONE fixed at zero as the default and the other thirty-nine members counting up
/// from 1 to 39; Fortress06 is 37 and Campaign2 and Campaign3 are 38 and 39, so inserting a member
/// earlier renumbers them.
/// </summary>
public enum TowerName
{
    NONE = 0, 
    AttackTower, 
    Generator, 
    Knight, 
    MeleeTower, 
    PlaceableBomb, 
    Candy, 
    SiegeTower, 
    SlowingTower, 
    Treadmill, 
    TurtleBomb, 
    TemporaryGenerator, 
    Burninator, 
    IDKTower, 
    NuggsPoo, 
    BombSpitter, 
    Catellite, 
    TeslaTower, 
    VikingFuneral, 
    WizardHat, 
    ReverseIronMaiden, 
    FusionGenerator, 
    Fortress01, 
    Fortress02, 
    Fortress03, 
    Fortress04, 
    Fortress05, 
    OliverRifle, 
    OliverKatana, 
    GrahamAttack, 
    GrahamGenerator, 
    RiggsMiniGun, 
    RiggsLaser, 
    TillmanMortar, 
    TillmanPhatman, 
    AstoriaRifle, 
    AstoriaTrap, 
    Fortress06, 
    Campaign2, 
    Campaign3
}

/// <summary>
/// Where ParticleWindProperties registers its particles: with every weather manager, the active
/// zone's, or the one on a parent.
/// </summary>
public enum ParticleRegisterType
{
	All,
	Zone,
	Parent,
}

/// <summary>
/// Names the mediation setups: AdMob alone, AdMob mediation, Heyzap mediation, or one of three
/// bxads variants.
/// </summary>
public enum MediationType
{
	admob_alone,
	admob_mediation,
	heyzap_mediation,
	bxads1,
	bxads2,
	bxads3	
}

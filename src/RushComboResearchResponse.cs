/*
 * Carries only what the base response class reads from the JSON.
 */
using DorvaDex.Data;

public class RushComboResearchResponse : GameServiceResponse {
	public RushComboResearchResponse( JSONObject json ) : base( json ) {}
}

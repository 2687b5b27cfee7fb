public class MeshMorpher : Morpher 
{	
	/*
	 * Override this to expose data to PartMorphGenerator
	 * this is so that we know what kind of data we will expose to the morph generator.
	 * */
	public virtual void GetStats(ref int vertexCount, ref bool positionData, ref bool colorData, ref bool realtime) 
	{
	}
}

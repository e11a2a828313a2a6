/*
 * An immutable hex grid coordinate made of a line and a position within it, printed as
 * "line;position" and serialized to CommandData under the keys line and linePosition.
 */
using System;

namespace AstroLords.Base {
	public class HexCoo {
		public readonly int Line;
		public readonly int PositionInLine;
		
		public HexCoo(int line, int positionInLine){
			Line = line;
			PositionInLine = positionInLine;
		}

		public override string ToString(){
			return String.Format("{0};{1}", Line, PositionInLine);
		}
	}
	
	public static class HexCooSerializer {
		public static Astrolords.Datatypes.CommandData Serialize(this HexCoo pos){
			Astrolords.Datatypes.CommandData data = new Astrolords.Datatypes.CommandData();
			data.SetInt("line", pos.Line);
			data.SetInt("linePosition", pos.PositionInLine);
			return data;
		}
	}
}

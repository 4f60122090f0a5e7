/*
 * Drives one character's facial blend-shape state by relaying expression requests to whichever
 * per-character blend-shape components belong to it. setFirstFaceBS must run first, because it is
 * the only place the twelve component fields are assigned. Until it runs, every other set method
 * finds only null references and does nothing. Each expression method calls cleanFaces on every
 * found component, which clears all of that component's flags and zeroes its weights, and then
 * raises one flag. The component's own Update then ramps the matching weights frame by frame.
 */
using UnityEngine;

public class BlendshapesManager : MonoBehaviour {
	/// <summary>
	/// One slot per character type. Each slot stays null unless setFirstFaceBS matched its key in
	/// the name and found the component, and every set method skips a null slot.
	/// </summary>
	private digitBlendShapes _digitBS;
	private thumbyBlendShapes _thumbyBS;
	private pinkyBlendShapes _pinkyBS;
	private yubiBlendShapes _yubiBS;
	private toeBlendShapes _toeBS;
	private nailyBlendShapes _nailyBS;
	private knuckleBlendShapes _knuckleBS;
	private dedinhoBlendShapes _dedinhoBS;
	private cuticleBlendShapes _cuticleBS;
	private shizhiBlendShapes _shizhiBS;
	private lunulaBlendShapes _lunulaBS;
	private paletsBlendShapes _paletsBS;

	/// <summary>
	/// Lowercased copy of this object's name, so the key checks match regardless of case; it stays
	/// empty until setFirstFaceBS runs.
	/// </summary>
	private string charName = string.Empty;


	/// <summary>
	/// The checks are independent ifs, not else-ifs, so a name containing several keys fills
	/// several slots and each of them is initialised. A slot is only reassigned when its key
	/// matches, so a slot filled by an earlier call keeps its value.
	/// </summary>
	public void setFirstFaceBS() {
		charName = transform.name.ToLower();

		if(charName.Contains("digit")) {
			// GetComponentInChildren searches this object and its active children and returns the
			// first match or null; the null check below covers a name that matches with no
			// component present.
			_digitBS = GetComponentInChildren<digitBlendShapes>();
			if(_digitBS != null) {
				// cleanFaces has to come before the flag is raised, because it clears every flag,
				// including the one about to be set.
				_digitBS.cleanFaces();
				_digitBS.initFaceBS = true;
			}
		}

		if(charName.Contains("thumby")) {
			_thumbyBS = GetComponentInChildren<thumbyBlendShapes>();
			if(_thumbyBS != null) {
				_thumbyBS.cleanFaces();
				_thumbyBS.initFaceBS = true;
			}
		}

		if(charName.Contains("pinky")) {
			_pinkyBS = GetComponentInChildren<pinkyBlendShapes>();
			if(_pinkyBS != null) {
				_pinkyBS.cleanFaces();
				_pinkyBS.initFaceBS = true;
			}
		}

		if(charName.Contains("yubi")) {
			_yubiBS = GetComponentInChildren<yubiBlendShapes>();
			if(_yubiBS != null) {
				_yubiBS.cleanFaces();
				_yubiBS.initFaceBS = true;
			}
		}

		if(charName.Contains("toe")) {
			_toeBS = GetComponentInChildren<toeBlendShapes>();
			if(_toeBS != null) {
				_toeBS.cleanFaces();
				_toeBS.initFaceBS = true;
			}
		}

		if(charName.Contains("naily")) {
			_nailyBS = GetComponentInChildren<nailyBlendShapes>();
			if(_nailyBS != null) {
				_nailyBS.cleanFaces();
				_nailyBS.initFaceBS = true;
			}
		}

		if(charName.Contains("knuckle")) {
			_knuckleBS = GetComponentInChildren<knuckleBlendShapes>();
			if(_knuckleBS != null) {
				_knuckleBS.cleanFaces();
				_knuckleBS.initFaceBS = true;
			}
		}

		if(charName.Contains("dedinho")) {
			_dedinhoBS = GetComponentInChildren<dedinhoBlendShapes>();
			if(_dedinhoBS != null) {
				_dedinhoBS.cleanFaces();
				_dedinhoBS.initFaceBS = true;
			}
		}

		if(charName.Contains("cuticle")) {
			_cuticleBS = GetComponentInChildren<cuticleBlendShapes>();
			if(_cuticleBS != null) {
				_cuticleBS.cleanFaces();
				_cuticleBS.initFaceBS = true;
			}
		}

		if(charName.Contains("shizhi")) {
			_shizhiBS = GetComponentInChildren<shizhiBlendShapes>();
			if(_shizhiBS != null) {
				_shizhiBS.cleanFaces();
				_shizhiBS.initFaceBS = true;
			}
		}

		if(charName.Contains("lunula")) {
			_lunulaBS = GetComponentInChildren<lunulaBlendShapes>();
			if(_lunulaBS != null) {
				_lunulaBS.cleanFaces();
				_lunulaBS.initFaceBS = true;
			}
		}

		if(charName.Contains("palets")) {
			_paletsBS = GetComponentInChildren<paletsBlendShapes>();
			if(_paletsBS != null) {
				_paletsBS.cleanFaces();
				_paletsBS.initFaceBS = true;
			}
		}
	}

	/// <summary>
	/// Unlike setFaceTiredBS, this clears and re-raises the run expression on every call, even when
	/// it is already showing, so each call zeroes the weights first.
	/// </summary>
	public void setFaceRunBS() {
		if(_digitBS != null) {
			_digitBS.cleanFaces();
			_digitBS.runFaceBS = true;
		}

		if(_thumbyBS != null) {
			_thumbyBS.cleanFaces();
			_thumbyBS.runFaceBS = true;
		}

		if(_pinkyBS != null) {
			_pinkyBS.cleanFaces();
			_pinkyBS.runFaceBS = true;
		}

		if(_yubiBS != null) {
			_yubiBS.cleanFaces();
			_yubiBS.runFaceBS = true;
		}

		if(_toeBS != null) {
			_toeBS.cleanFaces();
			_toeBS.runFaceBS = true;
		}

		if(_nailyBS != null) {
			_nailyBS.cleanFaces();
			_nailyBS.runFaceBS = true;
		}

		if(_knuckleBS != null) {
			_knuckleBS.cleanFaces();
			_knuckleBS.runFaceBS = true;
		}

		if(_dedinhoBS != null) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.runFaceBS = true;
		}

		if(_cuticleBS != null) {
			_cuticleBS.cleanFaces();
			_cuticleBS.runFaceBS = true;
		}

		if(_shizhiBS != null) {
			_shizhiBS.cleanFaces();
			_shizhiBS.runFaceBS = true;
		}

		if(_lunulaBS != null) {
			_lunulaBS.cleanFaces();
			_lunulaBS.runFaceBS = true;
		}

		if(_paletsBS != null) {
			_paletsBS.cleanFaces();
			_paletsBS.runFaceBS = true;
		}
	}

	/// <summary>
	/// The !tiredFaceBS guard makes repeated calls harmless: a component already showing the tired
	/// face is left alone, so calling this every frame does not zero its weights each time.
	/// </summary>
	public void setFaceTiredBS() {
		if(_digitBS != null && !_digitBS.tiredFaceBS) {
			_digitBS.cleanFaces();
			_digitBS.tiredFaceBS = true;
		}

		if(_thumbyBS != null && !_thumbyBS.tiredFaceBS) {
			_thumbyBS.cleanFaces();
			_thumbyBS.tiredFaceBS = true;
		}

		if(_pinkyBS != null && !_pinkyBS.tiredFaceBS) {
			_pinkyBS.cleanFaces();
			_pinkyBS.tiredFaceBS = true;
		}

		if(_yubiBS != null && !_yubiBS.tiredFaceBS) {
			_yubiBS.cleanFaces();
			_yubiBS.tiredFaceBS = true;
		}

		if(_toeBS != null && !_toeBS.tiredFaceBS) {
			_toeBS.cleanFaces();
			_toeBS.tiredFaceBS = true;
		}

		if(_nailyBS != null && !_nailyBS.tiredFaceBS) {
			_nailyBS.cleanFaces();
			_nailyBS.tiredFaceBS = true;
		}

		if(_knuckleBS != null && !_knuckleBS.tiredFaceBS) {
			_knuckleBS.cleanFaces();
			_knuckleBS.tiredFaceBS = true;
		}

		if(_dedinhoBS != null && !_dedinhoBS.tiredFaceBS) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.tiredFaceBS = true;
		}

		if(_cuticleBS != null && !_cuticleBS.tiredFaceBS) {
			_cuticleBS.cleanFaces();
			_cuticleBS.tiredFaceBS = true;
		}

		if(_shizhiBS != null && !_shizhiBS.tiredFaceBS) {
			_shizhiBS.cleanFaces();
			_shizhiBS.tiredFaceBS = true;
		}

		if(_lunulaBS != null && !_lunulaBS.tiredFaceBS) {
			_lunulaBS.cleanFaces();
			_lunulaBS.tiredFaceBS = true;
		}

		if(_paletsBS != null && !_paletsBS.tiredFaceBS) {
			_paletsBS.cleanFaces();
			_paletsBS.tiredFaceBS = true;
		}
	}

	/// <summary>
	/// Switches every found component to the happy expression. cleanFaces clears the other flags
	/// first, so after this call only happyFaceBS is set on each component.
	/// </summary>
	public void setFaceHappyBS() {
		if(_digitBS != null) {
			_digitBS.cleanFaces();
			_digitBS.happyFaceBS = true;
		}

		if(_thumbyBS != null) {
			_thumbyBS.cleanFaces();
			_thumbyBS.happyFaceBS = true;
		}

		if(_pinkyBS != null) {
			_pinkyBS.cleanFaces();
			_pinkyBS.happyFaceBS = true;
		}

		if(_yubiBS != null) {
			_yubiBS.cleanFaces();
			_yubiBS.happyFaceBS = true;
		}

		if(_toeBS != null) {
			_toeBS.cleanFaces();
			_toeBS.happyFaceBS = true;
		}

		if(_nailyBS != null) {
			_nailyBS.cleanFaces();
			_nailyBS.happyFaceBS = true;
		}

		if(_knuckleBS != null) {
			_knuckleBS.cleanFaces();
			_knuckleBS.happyFaceBS = true;
		}

		if(_dedinhoBS != null) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.happyFaceBS = true;
		}

		if(_cuticleBS != null) {
			_cuticleBS.cleanFaces();
			_cuticleBS.happyFaceBS = true;
		}

		if(_shizhiBS != null) {
			_shizhiBS.cleanFaces();
			_shizhiBS.happyFaceBS = true;
		}

		if(_lunulaBS != null) {
			_lunulaBS.cleanFaces();
			_lunulaBS.happyFaceBS = true;
		}

		if(_paletsBS != null) {
			_paletsBS.cleanFaces();
			_paletsBS.happyFaceBS = true;
		}
	}

	/// <summary>
	/// Same pattern with the sad flag; because null slots are skipped, calling this before
	/// setFirstFaceBS has no effect.
	/// </summary>
	public void setFaceSadBS() {
		if(_digitBS != null) {
			_digitBS.cleanFaces();
			_digitBS.sadFaceBS = true;
		}

		if(_thumbyBS != null) {
			_thumbyBS.cleanFaces();
			_thumbyBS.sadFaceBS = true;
		}

		if(_pinkyBS != null) {
			_pinkyBS.cleanFaces();
			_pinkyBS.sadFaceBS = true;
		}

		if(_yubiBS != null) {
			_yubiBS.cleanFaces();
			_yubiBS.sadFaceBS = true;
		}

		if(_toeBS != null) {
			_toeBS.cleanFaces();
			_toeBS.sadFaceBS = true;
		}

		if(_nailyBS != null) {
			_nailyBS.cleanFaces();
			_nailyBS.sadFaceBS = true;
		}

		if(_knuckleBS != null) {
			_knuckleBS.cleanFaces();
			_knuckleBS.sadFaceBS = true;
		}

		if(_dedinhoBS != null) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.sadFaceBS = true;
		}

		if(_cuticleBS != null) {
			_cuticleBS.cleanFaces();
			_cuticleBS.sadFaceBS = true;
		}

		if(_shizhiBS != null) {
			_shizhiBS.cleanFaces();
			_shizhiBS.sadFaceBS = true;
		}

		if(_lunulaBS != null) {
			_lunulaBS.cleanFaces();
			_lunulaBS.sadFaceBS = true;
		}

		if(_paletsBS != null) {
			_paletsBS.cleanFaces();
			_paletsBS.sadFaceBS = true;
		}
	}
}

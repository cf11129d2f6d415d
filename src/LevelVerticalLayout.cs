/*
 * Lays the children out as a vertical layout group, then each late update pushes every child
 * sideways along a sine wave whose phase follows the parent scroll rect's vertical position. The
 * layout pass stores the first child's X as the shared base and resets the phase.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class LevelVerticalLayout : VerticalLayoutGroup {
	
	private const float MaxSkew = 90f; 
	private const float PeriodMultiplier = 0.4f; 
	private const float DrugTrippingFactor = 1.5f; 
	


	private float xstartPos;   //anchor X position
	private float offset; // offset in the period
	private ScrollRect pScroll;

	protected override void OnTransformParentChanged () {
		
	}
	
	protected override void OnTransformChildrenChanged() {
		
	}
	
	protected override void OnRectTransformDimensionsChange() {
		
	}
	

	//on calculate layout -> reset skew parameters
	public override void CalculateLayoutInputVertical() {
		
		base.CalculateLayoutInputVertical();
		
		if (rectChildren.Count == 0) {
			return;
		}
		

		pScroll = transform.parent.GetComponent<ScrollRect>();
		
		xstartPos = rectChildren[0].anchoredPosition.x;
		offset = 0f;
	}
	
	//apply skew to all children
	private void ApplySkew () {
		
		for (int i = 0; i < rectChildren.Count; i++ ) {
			RectTransform child = rectChildren[i];
			float toSin = (i +  offset) * PeriodMultiplier;
			float skew = Mathf.Sin( toSin ) * MaxSkew;
			child.anchoredPosition =  new Vector2(xstartPos-skew, child.anchoredPosition.y);
		}
		
	}
	
	//Update skew
	void LateUpdate() {
		
		if (pScroll == null) {
			pScroll = transform.parent.GetComponent<ScrollRect>();
			return;
		}
		
		// The phase grows with list length and scroll position. For example, 10 children at
		// position 0.5 give an offset of 12.5.
		offset = (rectChildren.Count) * pScroll.verticalNormalizedPosition * 2.5f;
		ApplySkew();
		
	}
}

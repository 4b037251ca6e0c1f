using UnityEngine;
using UnityEngine.UI;

public class TooltipElement : MonoBehaviour
{
	[Header("Tooltip Element")]
	[SerializeField] private MenuElement _toolTipMenuElement	= null;
	
	// Text Outputs.
	public Text _toolTipName 				= null;
	public Text _toolTipSubName				= null;
	public Text	_toolTipDescription			= null;
	public Image	_toolTipIcon			= null;

	[SerializeField] private Vector3		_toolTipAnchorCursor = Vector3.zero;

	public void Enable_ToolTip()
	{
		// enables tooltip element.
		_toolTipMenuElement.isEnabled = true;
	}
	
	public virtual void Disable_ToolTip()
	{
		// disables tooltip element.
		_toolTipMenuElement.isEnabled = false;
	}

	public virtual void Update()
	{
		// Will update to the cursor position.
		Vector3 newTooltipPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
		// Set ToolTip Position (Bottom Right of Cursor)
		transform.position = newTooltipPos + _toolTipAnchorCursor;
	}

	public void Set_TooltipAnchorPos(Vector3 _newPos)
	{
		_toolTipAnchorCursor = _newPos;
	}
}

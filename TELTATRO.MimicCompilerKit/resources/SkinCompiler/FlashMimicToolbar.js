// The Flash page's toolbar (resources:SkinCompiler/FlashMimicToolbar.js): a button shows its
// hover and pressed images (the attributes SkinCompiler writes) and its normal one again.
function FMimicImage(td, state) {
	if (td.getAttribute("disabled") == "true")
		return;
	if (!td.getAttribute("mcNormalImage"))
		td.setAttribute("mcNormalImage", td.style.backgroundImage || "none");
	var image = td.getAttribute(state) || td.getAttribute("mcNormalImage");
	td.style.backgroundImage = image;
}
function FMimicOnMouseOver(td) { FMimicImage(td, "backgroundImageHover"); }
function FMimicOnMouseOut(e, td) { FMimicImage(td, "mcNormalImage"); }
function FMimicOnMouseDown(td) { FMimicImage(td, "backgroundImagePressed"); }
function FMimicOnMouseUp(td) { FMimicImage(td, "backgroundImageHover"); }

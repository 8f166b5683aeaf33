/*
 * Renders a share banner to a PNG. The main camera draws one frame into a temporary render
 * texture, which is shown in target_raw_image on the banner canvas, and banner_camera's target
 * texture is then read back and encoded. The static RequestNewShareBanner overloads find the
 * scene's ScreenshotSharer and run CoSaveBanner, whose callback receives the written path. The
 * banner camera and canvas are active only during a save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotSharer : MonoBehaviour {
    public string screenshot_filename;
    public Camera banner_camera;
    public Canvas banner_canvas;
    public RawImage target_raw_image;
    [HideInInspector] public string override_screenshot_path = string.Empty;
    [HideInInspector] public string lastBannerPath = string.Empty;

    public static IEnumerator RequestNewShareBanner(Action<string> out_image_path = null) {
        var sharer_instance = FindObjectOfType<ScreenshotSharer>();
        if (sharer_instance == null) {
            yield break;
        }
        yield return sharer_instance.CoSaveBanner(out_image_path);
    }

    /// <summary>
    /// The path stays in override_screenshot_path after this call, so later saves through either
    /// overload also write there.
    /// </summary>
    public static IEnumerator RequestNewShareBanner(string image_path, Action<string> out_image_path = null) {
        var sharer_instance = FindObjectOfType<ScreenshotSharer>();
        if (sharer_instance == null) {
            yield break;
        }
        sharer_instance.override_screenshot_path = image_path;
        yield return sharer_instance.CoSaveBanner(out_image_path);
    }

    void Start() {
        banner_camera.gameObject.SetActive(false);
        banner_canvas.gameObject.SetActive(false);
    }

    public IEnumerator CoSaveBanner(Action<string> out_image_path) {
        banner_camera.gameObject.SetActive(true);
        banner_canvas.gameObject.SetActive(true);

        RenderTexture tmp_texture = new RenderTexture(Camera.main.pixelWidth, Camera.main.pixelHeight, 24);
        tmp_texture.useDynamicScale = true;
        tmp_texture.antiAliasing = 2;
        tmp_texture.filterMode = FilterMode.Trilinear;

        Camera main_cam = Camera.main;
        main_cam.targetTexture = tmp_texture;
        // One frame is yielded so the main camera renders into tmp_texture before it is detached.
        yield return true;
        main_cam.targetTexture = null;

        // A banner texture still set is destroyed to avoid leaking a render texture on each
        // share; the end of each save destroys its own.
        if (target_raw_image.texture != null) {
            Destroy(target_raw_image.texture);
            target_raw_image.texture = null;
        }

        target_raw_image.texture = tmp_texture;
        Vector2 raw_image_size = target_raw_image.rectTransform.sizeDelta;
        // Width follows the captured aspect ratio at the current height: a height of 200 with a
        // 1080x1920 capture gives 200 / 1920 * 1080 = 112.5.
        raw_image_size.x = (raw_image_size.y / tmp_texture.height) * tmp_texture.width;
        target_raw_image.rectTransform.sizeDelta = raw_image_size;

        yield return true;

        string save_path = string.Empty;
        // Without a target texture on banner_camera, no file is written, save_path stays empty and
        // the callback is not called.
        RenderTexture banner_output_texture = this.banner_camera.targetTexture;
        if (banner_output_texture != null) {
            // ReadPixels copies from RenderTexture.active, so the banner texture is made active
            // first.
            RenderTexture.active = banner_output_texture;
            var tex = new Texture2D(banner_output_texture.width, banner_output_texture.height);
            tex.ReadPixels(new Rect(0, 0, banner_output_texture.width, banner_output_texture.height), 0, 0);
            tex.Apply();

            byte[] bytes = tex.EncodeToPNG();
            Destroy(tex);
            save_path = Path.Combine(Application.persistentDataPath, screenshot_filename + ".png");

            if (!string.IsNullOrEmpty(override_screenshot_path)) {
                save_path = override_screenshot_path;
            }            

            File.WriteAllBytes(save_path, bytes);
        }

        yield return true;

        // This destroys tmp_texture, which is still the raw image's texture.
        Destroy(target_raw_image.texture);
        target_raw_image.texture = null;
        banner_camera.gameObject.SetActive(false);
        banner_canvas.gameObject.SetActive(false);

        if (File.Exists(save_path)) {
            lastBannerPath = save_path;
            if (out_image_path != null) {
                out_image_path(save_path);
            }
        }
    }
}
